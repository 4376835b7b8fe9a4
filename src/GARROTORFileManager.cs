/*
 * Lists a record's attached files as rows for the ImageUrl view. The delegate reads a note ID from
 * the request and resolves the record and its cache through GetGraphRow. It then yields one row
 * per attached file, carrying the file's URL, its name and a flag for a link to an AP entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using PX.Data;
using PX.Data.BQL;
using PX.Data.BQL.Fluent;
using PX.Data.SQLTree;
using PX.Objects.AM;
using PX.SM;
using PX.Web.UI;

namespace TelriDor
{
    public class GARROTORFileManager : PXGraph<GARROTORFileManager>
    {
        public PXSelect<GARROTORImageURL> ImageUrl;

        /// <summary>
        /// Yields nothing when the query-string ID matches no note or no record.
        /// </summary>
        public virtual IEnumerable imageUrl()
        {
            string id = HttpContext.Current.Request.QueryString["fileID"];


            PXCache cache;
            object graphRow;
            GetGraphRow(id, out cache, out graphRow);
            if (graphRow == null)
                yield break;

            var fileNotes = PXNoteAttribute.GetFileNotes(cache, graphRow);
            foreach (var file in fileNotes)
            {
                // After the first pass fm holds the instance, so later files reuse it instead of
                // creating another graph.
                fm = GetUploadFileMaintenanceInstance();
                FileInfo fileInfo = fm.GetFileWithNoData(file);
                GARROTORImageURL imgUrl = new GARROTORImageURL
                {
                    ThumbnailURL = ControlHelper.GetAttachedFileUrl(null, file.ToString()),
                    GID = file,
                };

                // Goes through every note this file is linked to, which can be more than one
                // record.
                foreach (PXResult<NoteDoc, Note> currentResult in PXSelectJoin<
                        NoteDoc, InnerJoin<Note, On<NoteDoc.noteID, Equal<Note.noteID>>>,
                        Where<NoteDoc.fileID, Equal<Required<NoteDoc.fileID>>>,
                        OrderBy<Asc<NoteDoc.entityType>>>.Select(this, file))
                {
                    var linkedTo = (NoteDoc)currentResult;
                    var note = (Note)currentResult;

                    // Entity types that cannot be resolved give null, and those links are skipped.
                    Type type = PXBuildManager.GetType(note.EntityType, false);
                    if (type != null)
                    {
                        linkedTo.EntityType = note.EntityType;
                        linkedTo.EntityName = EntityHelper.GetFriendlyEntityName(type);
                        if (linkedTo.EntityName == TX.GARROTORMessages.AP_ENTITY_NAME)
                        {
                            // The flag is only ever set, never cleared, so a single matching link
                            // is enough to mark the file.
                            imgUrl.InAPBill = true;
                        }

                    }
                }


                imgUrl.FileName = fileInfo.Name;
                yield return imgUrl;
            }
        }
        private UploadFileMaintenance fm = null;

        private UploadFileMaintenance GetUploadFileMaintenanceInstance()
        {
            return fm ?? CreateInstance<UploadFileMaintenance>();
        }

        public virtual void GetGraphRow(string noteId, out PXCache cache, out object row)
        {

            // An ID that is missing or no GUID stays empty and finds no note.
            Guid.TryParse(noteId, out Guid guidNoteId);
            row = null;
            cache = null;
            Note graphRowNote = PXSelect<Note, Where<Note.noteID,
                Equal<Required<Note.noteID>>>>.Select(this, guidNoteId);
            if (graphRowNote != null)
            {
                // The note exists, but the row is null when no entity owns it.
                row = new EntityHelper(this).GetEntityRow(guidNoteId);
                if (row == null)
                    return;
                // The cache is chosen by the row's runtime type, so attachment lookups read the
                // matching cache.
                cache = this.Caches[row.GetType()];
            }
            else
                return;
        }

    }
}
