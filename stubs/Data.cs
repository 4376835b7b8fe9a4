// Stand-in for the ERP host's framework (PX.Data): graphs, caches and views over rows kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using PX.Objects.AP;
using PX.SM;

namespace PX.Data
{
	public interface IBqlTable { }
	public abstract class PXCacheExtension<T> { }

	public class PXException : Exception
	{
		public PXException(string message) : base(message) { }
	}

	public class PXRedirectRequiredException : PXException
	{
		public PXGraph Graph { get; }
		public PXRedirectRequiredException(PXGraph graph) : base("Redirect") { Graph = graph; }
	}

	public class AccessInfo : IBqlTable
	{
		public Guid? UserID { get; set; }
		public abstract class userID { }
		public int? ContactID { get; set; }
		public abstract class contactID { }
		public int? BranchID { get; set; }
		public abstract class branchID { }
	}

	public class PXGraph
	{
		public readonly Guid UID = Guid.NewGuid();
		public PXCacheCollection Caches { get; }
		public PXActionCollection Actions { get; }
		public AccessInfo Accessinfo { get; } = new AccessInfo();

		public PXGraph()
		{
			Caches = new PXCacheCollection(this);
			Actions = new PXActionCollection(this);
			Caches[typeof(AccessInfo)].Current = Accessinfo;
			foreach (FieldInfo f in GetType().GetFields())
				if (typeof(PXSelectBase).IsAssignableFrom(f.FieldType) || typeof(PXAction).IsAssignableFrom(f.FieldType))
					f.SetValue(this, Activator.CreateInstance(f.FieldType, this, f.Name));
		}

		public static T CreateInstance<T>() where T : PXGraph, new() => new T();

		public void Clear()
		{
			foreach (PXCache cache in Caches.All.Values)
				cache.Clear();
			Caches[typeof(AccessInfo)].Current = Accessinfo;
		}

		internal object Call(string method, params object[] args)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || m.GetParameters().Length != args.Length)
				return null;
			try { return m.Invoke(this, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		internal void Persist()
		{
			List<object> rows = Caches.All.Values.SelectMany(c => c.Inserted.Cast<object>()).ToList();
			foreach (object row in rows)
				foreach (PropertyInfo p in row.GetType().GetProperties())
					if (p.GetCustomAttribute<PXDefaultAttribute>()?.PersistingCheck == PXPersistingCheck.Null && p.GetValue(row) == null)
						throw new PXException($"'{p.GetCustomAttribute<PXUIFieldAttribute>()?.DisplayName}' cannot be empty.");
			foreach (APInvoice doc in rows.OfType<APInvoice>().Where(d => d.RefNbr == null))
			{
				// A new bill's RefNbr is the count of stored APInvoice rows plus one, padded to
				// six digits (two stored bills give 000003), and every inserted APTran takes it;
				// the framework numbers bills from a numbering sequence instead.
				doc.RefNbr = (PXDatabase.Rows(typeof(APInvoice)).Count + 1).ToString("D6");
				foreach (APTran tran in rows.OfType<APTran>())
					tran.RefNbr = doc.RefNbr;
			}
			foreach (PXCache cache in Caches.All.Values)
				cache.Persist(PXDBOperation.Insert);
		}
	}

	public class PXGraph<TGraph> : PXGraph where TGraph : PXGraph { }

	public class PXCacheCollection
	{
		private readonly PXGraph graph;
		internal readonly Dictionary<Type, PXCache> All = new Dictionary<Type, PXCache>();
		internal PXCacheCollection(PXGraph graph) { this.graph = graph; }

		public PXCache this[Type table]
		{
			get
			{
				if (!All.TryGetValue(table, out PXCache cache))
					All[table] = cache = (PXCache)Activator.CreateInstance(typeof(PXCache<>).MakeGenericType(table), graph);
				return cache;
			}
		}
	}

	public class PXActionCollection
	{
		private readonly PXGraph graph;
		internal PXActionCollection(PXGraph graph) { this.graph = graph; }
		public void PressSave() => graph.Persist();
	}

	public class PXAdapter
	{
		/// <summary>
		/// Get returns an empty list here, whereas the framework's adapter returns the view's rows
		/// for the action.
		/// </summary>
		public IEnumerable Get() => new List<object>();
	}

	public abstract class PXAction
	{
		private readonly PXGraph graph;
		private readonly string name;
		protected PXAction(PXGraph graph, string name) { this.graph = graph; this.name = name; }

		public void Press()
		{
			foreach (object row in (IEnumerable)graph.Call(char.ToLower(name[0]) + name.Substring(1), new PXAdapter())) { }
		}
	}

	public class PXAction<TTable> : PXAction
	{
		public PXAction(PXGraph graph, string name) : base(graph, name) { }
	}

	public enum PXDBOperation { Insert }

	public abstract class PXCache
	{
		private static readonly ConditionalWeakTable<object, Dictionary<Type, object>> extensions = new ConditionalWeakTable<object, Dictionary<Type, object>>();
		private readonly List<object> inserted = new List<object>();
		private readonly Dictionary<object, object> lastSeen = new Dictionary<object, object>();
		public PXGraph Graph { get; }
		public object Current { get; set; }
		public IEnumerable Inserted => inserted;

		protected PXCache(PXGraph graph) { Graph = graph; }

		public static E GetExtension<E>(object row) where E : class
		{
			Dictionary<Type, object> byType = extensions.GetOrCreateValue(row);
			if (!byType.TryGetValue(typeof(E), out object extension))
				byType[typeof(E)] = extension = Activator.CreateInstance(typeof(E));
			return (E)extension;
		}

		public object Insert(object row)
		{
			foreach (PropertyInfo p in row.GetType().GetProperties())
			{
				PXDefaultAttribute d = p.GetCustomAttribute<PXDefaultAttribute>();
				if (d != null && p.GetValue(row) == null)
					p.SetValue(row, DefaultOf(d));
			}
			inserted.Add(row);
			lastSeen[row] = CreateCopy(row);
			Current = row;
			Graph.Call(row.GetType().Name + "_RowInserted", this, new PXRowInsertedEventArgs { Row = row });
			return row;
		}

		public object Update(object row)
		{
			if (!lastSeen.TryGetValue(row, out object before))
				before = CreateCopy(row);
			foreach (PropertyInfo p in row.GetType().GetProperties())
				if (!Equals(p.GetValue(before), p.GetValue(row)))
					Graph.Call($"{row.GetType().Name}_{p.Name}_FieldUpdated", this, new PXFieldUpdatedEventArgs { Row = row, OldValue = p.GetValue(before) });
			Graph.Call(row.GetType().Name + "_RowUpdated", this, new PXRowUpdatedEventArgs { Row = row, OldRow = before });
			lastSeen[row] = CreateCopy(row);
			Current = row;
			return row;
		}

		public void SetValueExt<Field>(object row, object value)
		{
			object oldValue = Bql.Get(row, typeof(Field));
			Bql.Set(row, typeof(Field), value);
			Graph.Call($"{row.GetType().Name}_{Bql.Property(typeof(Field)).Name}_FieldUpdated", this, new PXFieldUpdatedEventArgs { Row = row, OldValue = oldValue });
		}

		public void SetDefaultExt<Field>(object row) =>
			SetValueExt<Field>(row, DefaultOf(Bql.Property(typeof(Field)).GetCustomAttribute<PXDefaultAttribute>()));

		private object DefaultOf(PXDefaultAttribute d)
		{
			if (!(d?.Value is Type source))
				return d?.Value;
			if (source.IsGenericType)
			{
				Type field = source.GetGenericArguments()[0];
				return Bql.Get(PXDatabase.Rows(Bql.Table(field)).FirstOrDefault(), field);
			}
			return Bql.Get(Graph.Caches[Bql.Table(source)].Current, source);
		}

		public object CreateCopy(object row) =>
			row == null ? null : typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(row, null);

		public void Clear()
		{
			inserted.Clear();
			lastSeen.Clear();
			Current = null;
		}

		/// <summary>
		/// Does nothing here; the framework's cache clears its stored query results.
		/// </summary>
		public void ClearQueryCache() { }

		/// <summary>
		/// The operation is ignored and every inserted row is appended to the in-memory store, so a
		/// row whose key is already stored becomes a second copy, where a database insert would
		/// fail on the duplicate key.
		/// </summary>
		public void Persist(PXDBOperation operation)
		{
			foreach (object row in inserted)
				PXDatabase.Rows(row.GetType()).Add(row);
			inserted.Clear();
		}

		public void PersistUpdated(object row)
		{
			List<object> rows = PXDatabase.Rows(row.GetType());
			PropertyInfo[] keys = row.GetType().GetProperties().Where(p => p.GetCustomAttribute<PXFieldAttribute>()?.IsKey == true).ToArray();
			int i = rows.FindIndex(r => keys.All(k => Equals(k.GetValue(r), k.GetValue(row))));
			if (i >= 0)
				rows[i] = row;
		}
	}

	public class PXCache<TTable> : PXCache
	{
		public PXCache(PXGraph graph) : base(graph) { }
	}

	public static class PXDatabase
	{
		private static readonly Dictionary<Type, List<object>> store = new Dictionary<Type, List<object>>();

		internal static List<object> Rows(Type table)
		{
			if (!store.TryGetValue(table, out List<object> rows))
				store[table] = rows = new List<object>();
			return rows;
		}

		public static void Update<Table>(params PXDataFieldParam[] parameters)
		{
			foreach (object row in Rows(typeof(Table)))
				if (parameters.Where(p => p.Comparison != null).All(r => r.Comparison == PXComp.ISNULL ? Bql.Get(row, r.Field) == null : Equals(Bql.Get(row, r.Field), r.Value)))
					foreach (PXDataFieldParam assign in parameters.Where(p => p.Comparison == null))
						Bql.Set(row, assign.Field, assign.Value);
		}
	}

	public enum PXDbType { Bit }
	public enum PXComp { EQ, ISNULL }

	public abstract class PXDataFieldParam
	{
		internal Type Field;
		internal object Value;
		internal PXComp? Comparison;
	}

	public class PXDataFieldAssign<TField> : PXDataFieldParam
	{
		public PXDataFieldAssign(PXDbType type, object value) { Field = typeof(TField); Value = value; }
	}

	public class PXDataFieldRestrict<TField> : PXDataFieldParam
	{
		public PXDataFieldRestrict(PXDbType type, int size, object value, PXComp comparison) { Field = typeof(TField); Value = value; Comparison = comparison; }
	}

	public sealed class PXTransactionScope : IDisposable
	{
		/// <summary>
		/// Complete and Dispose do nothing, so saves made inside the scope stay even when Complete
		/// is never reached; the framework's scope rolls back on Dispose without Complete.
		/// </summary>
		public void Complete() { }
		public void Dispose() { }
	}

	public static class PXLongOperation
	{
		/// <summary>
		/// Runs the method at once on the calling thread and lets its exceptions reach the caller;
		/// the framework runs it as a background operation.
		/// </summary>
		public static void StartOperation(object key, Action<object[]> method, object[] args) => method(args);
	}

	public enum WebDialogResult { None, OK, Cancel }

	public static class PXRedirectHelper
	{
		public enum WindowMode { NewWindow }
		public static void TryRedirect(PXGraph graph, WindowMode mode) => throw new PXRedirectRequiredException(graph);
	}

	public static class PXAccess
	{
		/// <summary>
		/// Reports every feature as installed; the framework answers from the features switched on
		/// in the system.
		/// </summary>
		public static bool FeatureInstalled<Feature>() => true;
	}

	public static class PXBuildManager
	{
		public static Type GetType(string fullName, bool throwOnError) =>
			AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
	}

	public class EntityHelper
	{
		public EntityHelper(PXGraph graph) { }

		public object GetEntityRow(Guid? noteID)
		{
			Note note = PXDatabase.Rows(typeof(Note)).Cast<Note>().FirstOrDefault(n => n.NoteID == noteID);
			Type table = note == null ? null : PXBuildManager.GetType(note.EntityType, false);
			return table == null ? null : PXDatabase.Rows(table).FirstOrDefault(r => Equals(PXNoteAttribute.NoteID(r), noteID));
		}

		public static string GetFriendlyEntityName(Type table) => table.GetCustomAttribute<PXCacheNameAttribute>()?.Name ?? table.Name;
	}

	public class PXNoteAttribute : Attribute
	{
		internal static Guid? NoteID(object row) => (Guid?)row.GetType().GetProperty("NoteID").GetValue(row);

		public static Guid[] GetFileNotes(PXCache cache, object row)
		{
			Guid? noteID = row == null ? null : NoteID(row);
			return PXDatabase.Rows(typeof(NoteDoc)).Cast<NoteDoc>().Where(d => noteID != null && d.NoteID == noteID).Select(d => d.FileID.Value).ToArray();
		}

		public static void SetFileNotes(PXCache cache, object row, params Guid[] fileIDs)
		{
			Guid noteID = NoteID(row) ?? Guid.NewGuid();
			row.GetType().GetProperty("NoteID").SetValue(row, noteID);
			if (!PXDatabase.Rows(typeof(Note)).Cast<Note>().Any(n => n.NoteID == noteID))
				cache.Graph.Caches[typeof(Note)].Insert(new Note { NoteID = noteID, EntityType = row.GetType().FullName });
			foreach (Guid fileID in fileIDs.Except(GetFileNotes(cache, row)))
				cache.Graph.Caches[typeof(NoteDoc)].Insert(new NoteDoc { NoteID = noteID, FileID = fileID });
		}
	}

	public class PXRowSelectingEventArgs : EventArgs { public object Row { get; internal set; } }
	public class PXRowSelectedEventArgs : EventArgs { public object Row { get; internal set; } }
	public class PXRowInsertedEventArgs : EventArgs { public object Row { get; internal set; } }
	public class PXRowUpdatedEventArgs : EventArgs { public object Row { get; internal set; } public object OldRow { get; internal set; } }
	public class PXFieldUpdatedEventArgs : EventArgs { public object Row { get; internal set; } public object OldValue { get; internal set; } }

	public enum PXPersistingCheck { Null, Nothing }
	public enum PXCacheRights { Select }
	public enum PXSpecialButtonType { Default, Refresh }

	public class PXCacheNameAttribute : Attribute
	{
		public string Name { get; }
		public PXCacheNameAttribute(string name) { Name = name; }
	}

	public class PXVirtualAttribute : Attribute { }
	public class PXFilterableAttribute : Attribute { }

	public class PXViewDetailsButtonAttribute : Attribute
	{
		public PXViewDetailsButtonAttribute(Type select) { }
		public PXSpecialButtonType OnClosingPopup { get; set; }
		public string ActionName { get; set; }
	}

	public class PXButtonAttribute : Attribute
	{
		public PXSpecialButtonType SpecialType { get; set; }
	}

	public class PXUIFieldAttribute : Attribute
	{
		public string DisplayName { get; set; }
		public bool Enabled { get; set; }
		public bool Visible { get; set; }
		public PXCacheRights MapEnableRights { get; set; }
		public PXCacheRights MapViewRights { get; set; }
		/// <summary>
		/// Does nothing here; the framework shows or hides the field on the screen.
		/// </summary>
		public static void SetVisible<Field>(PXCache cache, object row, bool isVisible) { }
	}

	public class PXDefaultAttribute : Attribute
	{
		internal readonly object Value;
		public PXDefaultAttribute() { }
		public PXDefaultAttribute(object constant) { Value = constant; }
		public PXDefaultAttribute(Type source) { Value = source; }
		public PXPersistingCheck PersistingCheck { get; set; }
	}

	public class PXFieldAttribute : Attribute { public bool IsKey { get; set; } }
	public class PXGuidAttribute : PXFieldAttribute { }
	public class PXBoolAttribute : PXFieldAttribute { }
	public class PXIntAttribute : PXFieldAttribute { }
	public class PXDecimalAttribute : PXFieldAttribute { }
	public class PXDateAttribute : PXFieldAttribute { }
	public class PXStringAttribute : PXFieldAttribute { public PXStringAttribute(int length = 0) { } }
	public class PXDBGuidAttribute : PXGuidAttribute { }
	public class PXDBBoolAttribute : PXBoolAttribute { }
	public class PXDBStringAttribute : PXStringAttribute { public PXDBStringAttribute(int length = 0) : base(length) { } }
}
