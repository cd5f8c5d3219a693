/*
 * Draws the text as an outline. Each time the text, font size or font family changes, the text is
 * rebuilt into a geometry at medium weight. Rendering then fills that geometry with Foreground and
 * strokes it with StrokePen. The control does not take mouse hits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace libPageSorter2
{
	public class OutlinedTextBox : TextBox
	{
		/// <summary>
		/// AffectsRender makes a new pen trigger a redraw without rebuilding the geometry.
		/// </summary>
		public static readonly DependencyProperty StrokePenProperty = DependencyProperty.Register(
			"StrokePen",
			typeof(Pen),
			typeof(OutlinedTextBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		public Pen StrokePen
		{
			get
			{
				return (Pen)GetValue(StrokePenProperty);
			}
			set
			{
				SetValue(StrokePenProperty, value);
			}
		}

		private Geometry textGeometry;

		public OutlinedTextBox()
		{
			DefaultStyleKey = typeof(OutlinedTextBox);
			IsHitTestVisible = false;
		}

		private void UpdateTextGeometry()
		{
			FormattedText formattedText = new FormattedText(
				Text,
				System.Globalization.CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				new Typeface(FontFamily, FontStyles.Normal, FontWeights.Medium, FontStretches.Normal),
				FontSize,
				Brushes.Black);

			// The geometry is built at the origin, so the outline sits at the control's top-left
			// corner.
			textGeometry = formattedText.BuildGeometry(new Point(0, 0));

			InvalidateVisual();
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);

			UpdateTextGeometry();
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == FontSizeProperty || e.Property == FontFamilyProperty)
			{
				UpdateTextGeometry();
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// A null StrokePen gives a fill with no outline.
			drawingContext.DrawGeometry(Foreground, StrokePen, textGeometry);
		}
	}
}
