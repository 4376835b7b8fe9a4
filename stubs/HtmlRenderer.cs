// Stand-in for the HTML-to-PDF renderer: writes the HTML's text, wrapped inside the margin, on PDFsharp pages of the given size.
using System.Net;
using System.Text.RegularExpressions;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
	public static class PdfGenerator
	{
		/// <summary>
		/// Unlike HtmlRenderer, which lays out the HTML with its styles, tables and images, this
		/// stub only strips the tags, decodes entities and wraps the plain text in 10-point Arial.
		/// </summary>
		public static PdfDocument GeneratePdf(string html, PageSize pageSize, int margin)
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new FailsafeFontResolver();
			string text = Regex.Replace(Regex.Replace(html ?? "", @"\s+", " "), @"<br\s*/?>|</(p|div|tr|li)>", "\n", RegexOptions.IgnoreCase);
			text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));

			PdfDocument document = new PdfDocument();
			XFont font = new XFont("Arial", 10, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
			XGraphics gfx = null;
			double y = 0, bottom = 0, width = 0;

			void NewPage()
			{
				gfx?.Dispose();
				PdfPage page = document.AddPage();
				page.Size = pageSize;
				gfx = XGraphics.FromPdfPage(page);
				y = margin;
				bottom = page.Height.Point - margin;
				width = page.Width.Point - 2 * margin;
			}

			void Write(string line)
			{
				if (y + font.Height > bottom)
					NewPage();
				gfx.DrawString(line, font, XBrushes.Black, new XPoint(margin, y), XStringFormats.TopLeft);
				y += font.Height;
			}

			NewPage();
			foreach (string paragraph in text.Trim().Split('\n'))
			{
				string line = "";
				foreach (string word in paragraph.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					string longer = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && gfx.MeasureString(longer, font).Width > width)
					{
						Write(line);
						longer = word;
					}
					line = longer;
				}
				Write(line);
			}
			gfx.Dispose();
			return document;
		}
	}
}
