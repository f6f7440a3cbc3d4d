/*
 * Lets its content be zoomed by pinch, moved by pan and reset by double tap, by changing the
 * content's Scale, anchor and translation. Pinch and pan share xOffset and yOffset, which each
 * gesture reads while running. Each gesture overwrites them with the final translation when it
 * completes, so the next gesture starts where the last one ended.
 */
using Xamarin.Forms;

using commerce.Infrastructure.IoC;
using commerce.Services.Platform.Device;

namespace commerce.Controls
{
	public static class DoubleExtensions
	{
		/// <summary>
		/// Bounds self to the range min to max, and when min exceeds max the result is max.
		/// </summary>
		public static double Clamp(this double self, double min, double max)
		{
			return System.Math.Min(max, System.Math.Max(self, min));
		}
	}


	public class PinchToZoomContainer : ContentView
	{
		double currentScale = 1;
		double startScale = 1;
		double xOffset = 100;
		double yOffset = 100;


		public PinchToZoomContainer()
		{
			var currentPlatform = Resolver.Resolve<IDevice>();
			// Pinch is registered on every platform except Android below SDK 20, while pan and
			// double tap are always registered.
			if (currentPlatform.Platform != Device.Android || (currentPlatform.Platform == Device.Android && currentPlatform.Sdk >= 20))
			{
				var pinchGesture = new PinchGestureRecognizer();
				pinchGesture.PinchUpdated += OnPinchUpdated;
				GestureRecognizers.Add(pinchGesture);
			}

			var panGesture = new PanGestureRecognizer();
			panGesture.PanUpdated += OnPanUpdated;
			GestureRecognizers.Add(panGesture);

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.NumberOfTapsRequired = 2;
			tapGestureRecognizer.Tapped += OnDoubleTapGesture;
			GestureRecognizers.Add(tapGestureRecognizer);
		}

		/// <summary>
		/// Resets zoom and position exactly as a double tap does.
		/// </summary>
		public void Origem()
		{
			OnDoubleTapGesture(this, null);
		}

		private void OnDoubleTapGesture(object sender, System.EventArgs e)
		{
			currentScale = 1;
			startScale = 1;
			xOffset = 100;
			yOffset = 100;
			Content.Scale = 1;
			Content.AnchorX = 0.5;
			Content.AnchorY = 0.5;
			Content.TranslationX = 0;
			Content.TranslationY = 0;;
		}

		private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			switch (e.StatusType)
			{
				case GestureStatus.Running:
					// Translation is the stored offset plus the drag, kept between minus the
					// content size and zero, so content only moves up or left.
					Content.TranslationX = System.Math.Max(System.Math.Min(0, xOffset + e.TotalX), -System.Math.Abs(Content.Width));
					Content.TranslationY = System.Math.Max(System.Math.Min(0, yOffset + e.TotalY), -System.Math.Abs(Content.Height));
					break;
				case GestureStatus.Completed:
					xOffset = Content.TranslationX;
					yOffset = Content.TranslationY;
					break;
			}
		}

		private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
		{
			if (e.Status == GestureStatus.Started)
			{
				// Anchoring at the top-left makes scaling grow from the content origin, which the
				// translation math below assumes.
				startScale = Content.Scale;
				Content.AnchorX = 0;
				Content.AnchorY = 0;
			}

			if (e.Status == GestureStatus.Running)
			{
				// Adds the pinch change relative to the starting scale and never goes below 1:
				// from a start of 1, a pinch step of 1.1 gives 1.1.
				currentScale += (e.Scale - 1) * startScale;
				currentScale = System.Math.Max(1, currentScale);

				var renderedX = Content.X + xOffset;
				var deltaX = renderedX / Width;
				var deltaWidth = Width / (Content.Width * startScale);
				var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

				var renderedY = Content.Y + yOffset;
				var deltaY = renderedY / Height;
				var deltaHeight = Height / (Content.Height * startScale);
				var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

				var targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
				var targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

				// Shifts the content so the pinch point stays put, clamped so the scaled edges do
				// not pull inside the view.
				Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
				Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

				Content.Scale = currentScale;
			}

			if (e.Status == GestureStatus.Completed)
			{
				xOffset = Content.TranslationX;
				yOffset = Content.TranslationY;
			}
		}
	}
}
