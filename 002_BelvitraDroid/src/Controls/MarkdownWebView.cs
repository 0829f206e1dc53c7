/*
 * A WebView that renders markdown to HTML with Markdig and wraps it in a page whose style sheet
 * sets the body, link and heading styles from the properties.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Webkit;
using Markdig;

namespace Belvitra.Droid.Controls
{
	/// <summary>
	/// Shows markdown as HTML; a colour left unset keeps the page's default.
	/// </summary>
	public class MarkdownWebView : WebView
	{
		public Color? BackgroundColor { get; set; }
		public Color? ForegroundColor { get; set; }
		public Color? LinkForegroundColor { get; set; }
		public int Header1FontSize { get; set; }
		public int Header2FontSize { get; set; }

		public MarkdownWebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetMarkdown(string markdown)
		{
			// Unlike the colours, the heading sizes are always written, in px.
			var style = $"body{{{Css("background-color", BackgroundColor)}{Css("color", ForegroundColor)}}} a{{{Css("color", LinkForegroundColor)}}} "
				+ $"h1{{font-size:{Header1FontSize}px}} h2{{font-size:{Header2FontSize}px}}";
			LoadDataWithBaseURL(null, $"<html><head><style>{style}</style></head><body>{Markdown.ToHtml(markdown)}</body></html>", "text/html", "UTF-8", null);
		}

		/// <summary>
		/// Writes a colour as six hex digits; for example R 255, G 0, B 128 gives "color:#FF0080;".
		/// A null colour writes no rule, so the page default applies.
		/// </summary>
		static string Css(string property, Color? color) => color is Color c ? $"{property}:#{c.R:X2}{c.G:X2}{c.B:X2};" : "";
	}
}
