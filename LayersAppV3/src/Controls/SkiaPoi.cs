/*
 * Renders a point-of-interest marker as a PNG image source for Xamarin.Forms. The marker is drawn
 * with SkiaSharp from the bindable properties. Draw chooses an icon colour and glyph from the
 * category list, the POI type or a few fixed crossing categories. It then sizes a transparent
 * bitmap and paints either the unselected or the selected marker shape. An optional traffic-status
 * dot goes in the upper area. The bitmap is encoded to PNG and handed back through the Stream
 * delegate.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Theme;
using LayersAppV3.Util;
using LayersDTO;
using SkiaSharp;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
	public class SkiaPoi : StreamImageSource
	{
		/// <summary>
		/// Only assigned on Android, where the icon font is loaded from an asset. On any platform
		/// other than iOS or Android it stays null and the glyph is drawn with the default
		/// typeface.
		/// </summary>
		private SKTypeface _fontFamilyAndroid;

		/// <summary>
		/// Colour and glyph chosen by Draw. Both drawing helpers read it afterwards, so Draw must
		/// set it before calling them.
		/// </summary>
		private CategoryBindable _selectedCategory;
		public SkiaPoi()
		{
			if (Device.RuntimePlatform.Equals("Android")) {
				var dependencyFont = DependencyService.Get<IGetAssetFileDependency>();
				_fontFamilyAndroid = dependencyFont.GetFont("fa-solid-900.ttf");
			}
		}
		public static readonly BindableProperty PoiTypeProperty = BindableProperty.Create(
			propertyName: "PoiType",
			returnType: typeof(PoiType),
			declaringType: typeof(SkiaPoi),
			defaultValue: default);

		public PoiType PoiType
		{
			get => (PoiType)GetValue(PoiTypeProperty);
			set => SetValue(PoiTypeProperty, value);
		}
		public static readonly BindableProperty CategoryProperty = BindableProperty.Create(
			propertyName: "Category",
			returnType: typeof(PoiAndLayerCategory),
			declaringType: typeof(SkiaPoi),
			defaultValue: default);

		public PoiAndLayerCategory Category
		{
			get => (PoiAndLayerCategory)GetValue(CategoryProperty);
			set => SetValue(CategoryProperty, value);
		}

		public static readonly BindableProperty SizeProperty = BindableProperty.Create(
			propertyName: "Size",
			returnType: typeof(int),
			declaringType: typeof(SkiaPoi),
			defaultValue: default);

		public int Size
		{
			get => (int)GetValue(SizeProperty);
			set => SetValue(SizeProperty, value);
		}

		public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(
			propertyName: "Background",
			returnType: typeof(Color),
			declaringType: typeof(SkiaPoi),
			defaultValue: default);

		public Color Background
		{
			get => (Color)GetValue(BackgroundProperty);
			set => SetValue(BackgroundProperty, value);
		}

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			propertyName: "BorderColor",
			returnType: typeof(Color),
			declaringType: typeof(SkiaPoi),
			defaultValue: default(Color));

		public Color BorderColor
		{
			get => (Color)GetValue(BorderColorProperty);
			set => SetValue(BorderColorProperty, value);
		}

		public static readonly BindableProperty SelectedProperty = BindableProperty.Create(
			propertyName: "Selected",
			returnType: typeof(bool),
			declaringType: typeof(SkiaPoi),
			defaultValue: default(bool));

		public bool Selected
		{
			get => (bool)GetValue(SelectedProperty);
			set => SetValue(SelectedProperty, value);
		}

		public static readonly BindableProperty AvailabilityProperty = BindableProperty.Create(
			propertyName: "Availability",
			returnType: typeof(PoiAvailability),
			declaringType: typeof(SkiaPoi),
			defaultValue: default);

		public PoiAvailability Availability
		{
			get
			{
				return (PoiAvailability)GetValue(AvailabilityProperty);
			}
			set
			{
				SetValue(AvailabilityProperty, value);
			}
		}

		/// <summary>
		/// The image loader calls this delegate to get the PNG bytes.
		/// </summary>
		public override Func<CancellationToken, Task<Stream>> Stream => GetStreamAsync;

		/// <summary>
		/// Drawing runs synchronously on the calling thread, and an already completed task is
		/// returned. The caller's token is linked to the inherited CancellationTokenSource.
		/// OnLoadingCompleted reports whether a cancel arrived by the time drawing finished, but
		/// the drawing itself is not interrupted.
		/// </summary>
		public Task<Stream> GetStreamAsync(CancellationToken userToken = default)
		{
			OnLoadingStarted();
			userToken.Register(CancellationTokenSource.Cancel);
			var stream = Draw();
			OnLoadingCompleted(CancellationTokenSource.IsCancellationRequested);
			return Task.FromResult<Stream>(stream);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// Only these four properties make the image reload. Changing PoiType, Size or
			// Availability alone does not redraw until one of these changes.
			if (propertyName == CategoryProperty.PropertyName
				|| propertyName == BackgroundProperty.PropertyName
				|| propertyName == BorderColorProperty.PropertyName
				|| propertyName == SelectedProperty.PropertyName)
			{
				OnSourceChanged();
			}
		}

		private Stream Draw()
		{
			// Takes the first category whose enum value matches Category. If nothing matches, the
			// result is null and the crossing fallbacks below get a chance.
			_selectedCategory = CategoryListHelper.GetCategoryList().FirstOrDefault(c=>c.PoiAndLayerCategory==Category);

			// The POI type takes priority over the category lookup. OUTREMER and MULTILAYERS
			// always use their own fixed colour and glyph.
			if (PoiType == PoiType.OUTREMER)
			{
				_selectedCategory = new CategoryBindable() { IconColor = Colors.PRIMARYCOLOR, IconGlyph="\uf630" } ;
			}
			else if (PoiType == PoiType.MULTILAYERS)
			{
				_selectedCategory = new CategoryBindable() { IconColor = "#946A58", IconGlyph = "\uf002" }; 
			}

			// Setting Background here goes through OnPropertyChanged, which raises OnSourceChanged
			// again.
			if (_selectedCategory!=null)
				Background = Color.FromHex(_selectedCategory?.IconColor);
			else
			{
				// These three crossing categories are only used when the lookup found nothing. The
				// true and false variants take their colour from the app resources "Correct" and
				// "Incorrect". If none of them applies, Background keeps its previous value and no
				// glyph is drawn.
				if (Category == PoiAndLayerCategory._99_user_crossing)
				{
					_selectedCategory = new CategoryBindable() {IconColor = Colors.PRIMARYCOLOR, IconGlyph = "\uf128"};
				}
				else if (Category == PoiAndLayerCategory._100_crossing_true)
				{
					_selectedCategory = new CategoryBindable()
						{IconColor = ((Color) Application.Current.Resources["Correct"]).ToHex(), IconGlyph = "\uf00c"};
				}
				else if (Category == PoiAndLayerCategory._101_crossing_false)
				{
					_selectedCategory = new CategoryBindable()
						{IconColor = ((Color) Application.Current.Resources["Incorrect"]).ToHex(), IconGlyph = "\uf00d"};
				}

				if (_selectedCategory!=null)
					Background = Color.FromHex(_selectedCategory?.IconColor);
			} 
			
			// The selected marker is wider (2.5 × Size) and 10% taller than it is wide, which
			// leaves room for the shadow oval. For example, Size 20 gives 40×40 unselected and
			// 50×55 selected. Size 0 would request an empty bitmap.
			SKBitmap bitmap = new SKBitmap((int)(Size * (Selected ? 2.5d : 2d)), (int)((Selected ? 1.1d : 1) * Size * (Selected ? 2.5d : 2d)), SKImageInfo.PlatformColorType, SKAlphaType.Premul);
			SKCanvas canvas = new SKCanvas(bitmap);

			canvas.Clear(SKColors.Transparent);
			// The centre is taken from the canvas clip bounds, which match the bitmap size.
			int midY = canvas.LocalClipBounds.Size.ToSizeI().Height / 2;
			int midX = canvas.LocalClipBounds.Size.ToSizeI().Width / 2;

			if (!Selected)
				DrawUnselectedCircle(canvas, midX, midY);
			else
				DrawSelectedCircle(canvas, midX, midY);

			// The fallback colour matches HIGH, so a traffic value outside the three cases is
			// drawn in the HIGH colour.
			if (Availability!=null)
			{
				String trafficColor = "#ff5c5c";

				switch (Availability.Traffic)
				{
					case TrafficStatus.LOW:
						trafficColor = "#07d931";
						break;
					case TrafficStatus.MEDIUM:
						trafficColor = "#f4b200";
						break;
					case TrafficStatus.HIGH:
						trafficColor = "#ff5c5c";
						break;
				}

				SKPaint circlePaint = new SKPaint
				{
					IsAntialias = true,
					Color = SKColor.Parse(trafficColor),
					Style = SKPaintStyle.Fill
				};
				// The dot sits near the top-right, positioned from the bitmap width. For example,
				// Size 20 unselected gives width 40 and radius 5, so the centre lands at x = 32 −
				// 2.5 = 29.5 and y = 6 + 2.5 = 8.5.
				var circleRadius = Size * (Selected ? 0.4f : 0.25f);

				var distanceFromOppositeSide = ((int)(Size * (Selected ? 2.5d : 2d))) * 0.8f;

				var distanceBorder = ((int)(Size * (Selected ? 2.5d : 2d))) * 0.15f;
				var circleExtraX = distanceFromOppositeSide - (circleRadius / 2f);
				var circleExtraY = distanceBorder + (circleRadius / 2f);
				canvas.DrawCircle(new SKPoint(circleExtraX, circleExtraY), circleRadius, circlePaint);
				// A second pass outlines the dot in BorderColor, using a stroke one fifth of the
				// radius.
				circlePaint.StrokeWidth = circleRadius/5;
				circlePaint.Color = SKColor.Parse(BorderColor.ToHex());
				circlePaint.Style = SKPaintStyle.Stroke;
				canvas.DrawCircle(new SKPoint(circleExtraX, circleExtraY), circleRadius, circlePaint);
			}


			// The PNG is encoded at quality 100. The returned stream wraps the encoded data.
			var image = SKImage.FromBitmap(bitmap);
			var skdata = image.Encode(SKEncodedImageFormat.Png, 100);
			return skdata.AsStream();
		}

		/// <summary>
		/// Draws the unselected marker in three steps: a solid fill in Background, a BorderColor
		/// outline, then the white glyph. All three are centred on midX and midY.
		/// </summary>
		private void DrawUnselectedCircle(SKCanvas canvas, int midX, int midY)
		{
			SKPath path = SKPath.ParseSvgPathData("M21.875,-1.25 C28.2607924,-1.25 34.0420424,1.33835379 38.2268443,5.52315569 C42.4116462,9.70795758 45,15.4892076 45,21.875 C45,27.3654934 43.0863633,32.4089564 39.8901108,36.3752271 C36.6320434,40.4182046 32.0405369,43.3409875 26.7842839,44.477571 C26.2607236,44.5907828 25.9247762,45.8340155 25.4433659,46.7316096 C24.934811,47.6798154 24.4132331,48.6311275 23.8958178,49.2696932 C23.2261859,50.0961163 22.5101122,50.4351923 21.875,50.4351923 C21.2873578,50.4351923 20.5907327,50.1170158 19.9534442,49.2292675 C19.5066033,48.6068144 19.0549523,47.6785793 18.6145521,46.7527326 C18.2348433,45.9544765 18.0288598,44.6859252 17.5836733,44.6023566 C12.1776238,43.5875539 7.43433327,40.6923624 4.06050888,36.620731 C0.743843771,32.6180811 -1.25,27.4794196 -1.25,21.875 C-1.25,15.4892076 1.33835379,9.70795758 5.52315569,5.52315569 C9.70795758,1.33835379 15.4892076,-1.25 21.875,-1.25 Z");
			SKPaint paint = new SKPaint
			{
				IsAntialias = true,
				Style = SKPaintStyle.Fill,
				Color = SKColor.Parse(Background.ToHex()),
				StrokeCap = SKStrokeCap.Round,
				StrokeJoin = SKStrokeJoin.Round
			};

			// The path's tight bounds drive the scaling. The larger of width and height is fitted
			// to 1.5 × Size, keeping the aspect ratio.
			path.GetTightBounds(out SKRect rect);
			float scale = 1.5f;
			scale *= Math.Min(Size / rect.Width, Size / rect.Height);
			// Save and Restore keep the translate and scale limited to the path. The glyph below
			// is drawn in plain bitmap coordinates.
			canvas.Save();
			canvas.Translate(midX - rect.Width * scale / 2, midY - rect.Height * scale / 2);
			canvas.Scale(scale);
			canvas.DrawPath(path, paint);
			paint.Style = SKPaintStyle.Stroke;
			// The outline width is set in path units, so it is scaled together with the path.
			paint.StrokeWidth = rect.Width / 15;
			paint.Color = SKColor.Parse(BorderColor.ToHex());
			canvas.DrawPath(path, paint);

			canvas.Restore();

			SKTypeface typeface;

			if (Device.RuntimePlatform.Equals("iOS"))
			{
				typeface = SKTypeface.FromFamilyName("Font Awesome 5 Pro", SKFontStyle.Bold);
			}
			else
			{
				typeface = _fontFamilyAndroid;
			}

			// This works out to 1.5 × Size × min(Size/w, Size/h) × w / 2 / 1.2 in text units. With
			// a square bounds box and Size 20, textSize is 20 × 1.5 / 2 / 1.2 = 12.5.
			float scaleFont = rect.Width * 1.5f;
			scaleFont *= Math.Min(Size / rect.Width, Size / rect.Height);
			float fontSize = scaleFont / 2;
			float textSize = fontSize / 1.2f;
			SKPaint paintText = new SKPaint()
			{
				IsAntialias = true,
				Style = SKPaintStyle.Fill,
				Color = SKColor.Parse("#ffffff"),
				TextSize = textSize,
				TextAlign = SKTextAlign.Center,
				Typeface = typeface                
			};

			SKRect r = new SKRect();

			string text = _selectedCategory?.IconGlyph;

			// Without a glyph, the marker shape is drawn with no text.
			if (string.IsNullOrEmpty(text)) return;

			paintText.MeasureText(text, ref r);

			// Because TextAlign is Center, the x value is the glyph's centre, nudged left by a
			// tenth of the text size. The y value is the text baseline.
			if (text?.Length > 0)
				canvas.DrawText(text, midX - textSize/10, midX + textSize/10, paintText);

		}

		/// <summary>
		/// Draws the selected marker at 1.4 × Size. First comes a wide semi-transparent halo, then
		/// a BorderColor outline, then an opaque fill on top. After that it adds a blurred shadow
		/// and the glyph.
		/// </summary>
		private void DrawSelectedCircle(SKCanvas canvas, int midX, int midY)
		{
			SKPath path = SKPath.ParseSvgPathData("M21.875,-1.25 C28.2607924,-1.25 34.0420424,1.33835379 38.2268443,5.52315569 C42.4116462,9.70795758 45,15.4892076 45,21.875 C45,27.3654934 43.0863633,32.4089564 39.8901108,36.3752271 C36.6320434,40.4182046 32.0405369,43.3409875 26.7842839,44.477571 C26.2607236,44.5907828 25.9247762,45.8340155 25.4433659,46.7316096 C24.934811,47.6798154 24.4132331,48.6311275 23.8958178,49.2696932 C23.2261859,50.0961163 22.5101122,50.4351923 21.875,50.4351923 C21.2873578,50.4351923 20.5907327,50.1170158 19.9534442,49.2292675 C19.5066033,48.6068144 19.0549523,47.6785793 18.6145521,46.7527326 C18.2348433,45.9544765 18.0288598,44.6859252 17.5836733,44.6023566 C12.1776238,43.5875539 7.43433327,40.6923624 4.06050888,36.620731 C0.743843771,32.6180811 -1.25,27.4794196 -1.25,21.875 C-1.25,15.4892076 1.33835379,9.70795758 5.52315569,5.52315569 C9.70795758,1.33835379 15.4892076,-1.25 21.875,-1.25 Z");
			path.GetTightBounds(out SKRect rect);
			float scale = 1.4f;
			scale *= Math.Min(Size / rect.Width, Size / rect.Height);
			canvas.Save();
			// The vertical offset here is computed from midX.
			canvas.Translate(midX - rect.Width * scale / 2, midX - rect.Height * scale / 2);
			canvas.Scale(scale);
			// StrokeAndFill with a stroke of a third of the path width spreads a half-transparent
			// (alpha 127) copy of Background around the shape. The later opaque fill leaves only
			// the outer part of it visible.
			SKPaint paint = new SKPaint
			{
				IsAntialias = true,
				Style = SKPaintStyle.StrokeAndFill,
				StrokeWidth = rect.Width/3,
				Color = SKColor.Parse(Background.ToHex()).WithAlpha(127),
				StrokeCap = SKStrokeCap.Round,
				StrokeJoin = SKStrokeJoin.Round
			};
			canvas.DrawPath(path, paint);
			
			paint.Style = SKPaintStyle.Stroke;
			paint.StrokeWidth = rect.Width / 13;
			paint.Color = SKColor.Parse(BorderColor.ToHex());
			canvas.DrawPath(path, paint);

			// The opaque fill covers the inner half of the border stroke, so only its outer half
			// shows.
			paint.Style = SKPaintStyle.Fill;
			paint.StrokeWidth = 0;
			paint.Color = SKColor.Parse(Background.ToHex());
			canvas.DrawPath(path, paint);
			canvas.Restore();

			// The inner blur with radius 10 softens the oval's edge inward. The paint is black at
			// alpha 204.
			SKMaskFilter blurFactorySemitransparent = SKMaskFilter.CreateBlur(SKBlurStyle.Inner, 10);
			SKPaint shadowSemitransparent = new SKPaint
			{
				IsAntialias = true,
				Style = SKPaintStyle.Fill,
				Color = SKColors.Black.WithAlpha(204),
				MaskFilter = blurFactorySemitransparent
			};

			// These values rebuild the selected bitmap's height from Size. For example, Size 20
			// gives 50 and 55; the oval's vertical radius is 10/2 = 5 and its centre y is 55 − 5 =
			// 50, at the bottom of the bitmap.
			var doubleSizeBitmapHeight = Size * 2.5f;
			var distanceFromBottom = doubleSizeBitmapHeight *1.1;

			var distanceOppositeSide = doubleSizeBitmapHeight * 0.2f;

			var circleX = midX;
			var circleY = (float) (distanceFromBottom - distanceOppositeSide / 2);

			// The oval's horizontal radius is half of Size, centred under the marker at midX.
			canvas.DrawOval(new SKPoint(circleX, circleY), new SKSize(Size / 2f, distanceOppositeSide/2), shadowSemitransparent);

			SKTypeface typeface;

			if (Device.RuntimePlatform.Equals("iOS"))
			{
				typeface = SKTypeface.FromFamilyName("Font Awesome 5 Pro", SKFontStyle.Bold);
			}
			else
			{
				typeface = _fontFamilyAndroid;
			}

			// The text size is computed the same way as in the unselected marker, so the glyph has
			// the same size in both states.
			float scaleFont = rect.Width * 1.5f;
			scaleFont *= Math.Min(Size / rect.Width, Size / rect.Height);
			float fontSize = scaleFont / 2;
			float textSize = fontSize / 1.2f;
			SKPaint paintText = new SKPaint()
			{
				IsAntialias = true,
				Style = SKPaintStyle.Fill,
				Color = SKColor.Parse("#ffffff"),
				TextSize = textSize,
				TextAlign = SKTextAlign.Center,
				Typeface = typeface
			};

			SKRect r = new SKRect();
			var text = _selectedCategory?.IconGlyph;
			if (string.IsNullOrEmpty(text)) return;
			paintText.MeasureText(text, ref r);

			if (text.Length > 0)
				canvas.DrawText(text, midX - textSize / 10, midX + r.Height / 2, paintText);
		}
	}
}
