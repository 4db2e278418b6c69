/*
 * Places each child in one of the panel's four corners, mirrored horizontally for right corners
 * and vertically for bottom corners. Each child is either open, inside its corner, or closed, just
 * beyond the panel's edges. Two public attached properties hold each child's corner and state.
 * ArrangeOverride reads them and hands every child to ArrangeElement, which computes the position
 * and the mirroring. The static setters change those values from code, either re-placing the
 * element at once or running a storyboard that slides it. Two private attached properties carry
 * the panel size and the current translation between these static methods, so an arrange pass must
 * have stored the panel size before a setter is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace mivaVel.Controls {
	public class CornerDockPanel : Panel {

		#region fields

		/// <summary>
		/// Which corner a child is placed in; children that never set it go to the top-left. Plain
		/// PropertyMetadata is used, so setting it directly does not trigger layout, which is why
		/// SetCornerDock re-places the element itself.
		/// </summary>
		public static readonly DependencyProperty CornerDockProperty =
			DependencyProperty.RegisterAttached("CornerDock", typeof(CornerDock), typeof(CornerDockPanel),
			new PropertyMetadata(CornerDock.TopLeftCorner));

		/// <summary>
		/// Defaults to open, so children show in their corner without setting it.
		/// </summary>
		public static readonly DependencyProperty CornerDockStateProperty =
			DependencyProperty.RegisterAttached("CornerDockState", typeof(CornerDockState), typeof(CornerDockPanel),
			new PropertyMetadata(CornerDockState.CornerDockOpen));

		#region PanelSize

		/// <summary>
		/// The panel's final arrange size, copied onto every child in ArrangeOverride because
		/// ArrangeElement is static and has no reference to the panel. The bottom and right
		/// positions are computed from it; until the first arrange pass it is an empty size, so
		/// those corners would be computed against zero.
		/// </summary>
		private static readonly DependencyProperty PanelSizeProperty =
			DependencyProperty.RegisterAttached("PanelSize", typeof(Size), typeof(CornerDockPanel),
			new PropertyMetadata(new Size()));

		#endregion

		#region TranslateOffset

		/// <summary>
		/// Translation installed by the most recent animation, read back by the next one so its
		/// start point includes whatever offset is still applied. ArrangeElement replaces the
		/// RenderTransform but leaves this value as it is.
		/// </summary>
		private static readonly DependencyProperty TranslateOffsetProperty =
			DependencyProperty.RegisterAttached("TranslateOffset", typeof(TranslateTransform), typeof(CornerDockPanel),
			new PropertyMetadata(new TranslateTransform()));

		#endregion

		/// <summary>
		/// Length of each slide in milliseconds; a dock change runs two slides back to back.
		/// </summary>
		private const double AnimationDuration = 500.0;
		/// <summary>
		/// Gap left between a closed element and the panel edge, so that a closed element lies
		/// fully outside the panel.
		/// </summary>
		private const double ClosePositionOffset = 20.0;

		#endregion

		#region dependency accessors

		#region CornerDock

		public static CornerDock GetCornerDock(UIElement element) {
			return (CornerDock)(element.GetValue(CornerDockProperty));
		}

		// the setter takes an animate bool so that animation can be optional.
		public static void SetCornerDock(UIElement element, CornerDock newDock, bool animate) {
			// assumes element is contained in this panel
			CornerDock oldDock = (CornerDock)(element.GetValue(CornerDockProperty));
			CornerDockState oldState = (CornerDockState)(element.GetValue(CornerDockStateProperty));

			// Setting the same corner again does nothing. Without animation the element jumps to
			// the new corner in its current state, so an element that was closed is still closed
			// there.
			if (oldDock != newDock) {
				// Only an open element slides out and back in; a closed one moves as below.
				if (animate && CornerDockState.CornerDockOpen == oldState) {
					AnimateCornerDockChange(element, oldDock, newDock);
				} else {
					ArrangeElement(element, newDock, oldState);
				}
				// Stored right after the call, so during a dock animation the property already
				// reports the new corner while the element is still leaving the old one; an
				// arrange pass in that time uses the new corner.
				element.SetValue(CornerDockProperty, newDock);
			}
		}

		#endregion

		#region CornerDockState

		public static CornerDockState GetCornerDockState(UIElement element) {
			return (CornerDockState)(element.GetValue(CornerDockStateProperty));
		}

		// the setter takes an animate bool so that animation can be optional.
		public static void SetCornerDockState(UIElement element, CornerDockState newState, bool animate) {
			// assumes element is contained in this panel
			CornerDock oldDock = (CornerDock)(element.GetValue(CornerDockProperty));
			CornerDockState oldState = (CornerDockState)(element.GetValue(CornerDockStateProperty));

			// Setting the same state again does nothing. The element stays in its current corner
			// whether it animates or jumps through ArrangeElement.
			if (oldState != newState) {
				if (animate) {
					switch (newState) {
						case CornerDockState.CornerDockOpen:
							AnimateCornerDockOpen(element, oldDock);
							break;

						case CornerDockState.CornerDockClosed:
							AnimateCornerDockClose(element, oldDock);
							break;
					}
				} else {
					ArrangeElement(element, oldDock, newState);
				}
				// Written as soon as the animation starts, so GetCornerDockState reports the
				// target state while the slide is still running.
				element.SetValue(CornerDockStateProperty, newState);
			}
		}

		#endregion

		#endregion

		#region animations

		/// <summary>
		/// Runs a dock change as two slides: out of oldDock to its closed spot, then, when that
		/// storyboard completes, in from newDock's closed spot to its open spot. Example with a
		/// 100x50 element in a 400x300 panel, top-left to bottom-right: it is arranged at
		/// (-120,-70) and translated by (120,70), so it still appears at (0,0), and the translation
		/// animates to zero. Then it is arranged at (300,250) and translated by (120,70), appearing
		/// at (420,320), and slides back to (300,250).
		/// </summary>
		private static void AnimateCornerDockChange(UIElement element, CornerDock oldDock, CornerDock newDock) {
			// close
			ArrangeElement(element, oldDock, CornerDockState.CornerDockClosed);
			Size desiredSize = element.DesiredSize;
			// Read at its current value, which includes any animation still applied to it, so the
			// slide starts from where the element is shown.
			TranslateTransform oldOffset = (TranslateTransform)(element.GetValue(TranslateOffsetProperty));
			TranslateTransform relativeOffset = new TranslateTransform();
			// Same mirroring that ArrangeElement applies for this corner, rebuilt because the
			// RenderTransform is about to be replaced by a group.
			ScaleTransform reflection = new ScaleTransform();
			reflection.CenterX = desiredSize.Width / 2.0;
			reflection.CenterY = desiredSize.Height / 2.0;
			DoubleAnimation translateXAnimation = new DoubleAnimation();
			DoubleAnimation translateYAnimation = new DoubleAnimation();
			translateXAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
			translateYAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
			translateXAnimation.To = 0.0;
			translateYAnimation.To = 0.0;

			// Each case adds the element size plus the gap back, in the direction opposite to
			// where the closed spot lies for that corner, so the translated element lands on its
			// open spot.
			switch (oldDock) {
				case CornerDock.TopLeftCorner:
					reflection.ScaleX = 1.0;
					reflection.ScaleY = 1.0;
					relativeOffset.X = oldOffset.X + desiredSize.Width + ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y + desiredSize.Height + ClosePositionOffset;
					break;
				case CornerDock.BottomLeftCorner:
					reflection.ScaleX = 1.0;
					reflection.ScaleY = -1.0;
					relativeOffset.X = oldOffset.X + desiredSize.Width + ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y - desiredSize.Height - ClosePositionOffset;
					break;
				case CornerDock.BottomRightCorner:
					reflection.ScaleX = -1.0;
					reflection.ScaleY = -1.0;
					relativeOffset.X = oldOffset.X - desiredSize.Width - ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y - desiredSize.Height - ClosePositionOffset;
					break;
				case CornerDock.TopRightCorner:
					reflection.ScaleX = -1.0;
					reflection.ScaleY = 1.0;
					relativeOffset.X = oldOffset.X - desiredSize.Width - ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y + desiredSize.Height + ClosePositionOffset;
					break;
			}
			// Order matters: the property paths below address Children[1], which must be the
			// translation, not the reflection.
			TransformGroup reflectionAndOffset = new TransformGroup();
			reflectionAndOffset.Children.Add(reflection);
			reflectionAndOffset.Children.Add(relativeOffset);
			element.RenderTransform = reflectionAndOffset;
			element.SetValue(TranslateOffsetProperty, relativeOffset);
			Storyboard.SetTarget(translateXAnimation, element);
			Storyboard.SetTarget(translateYAnimation, element);
			Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].X"));
			Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].Y"));
			Storyboard closeStoryboard = new Storyboard();
			closeStoryboard.Children.Add(translateXAnimation);
			closeStoryboard.Children.Add(translateYAnimation);
			// The handler reuses the captured locals for the second slide. The closing storyboard
			// keeps its own references to the first animations, so reassigning the locals here
			// does not change it.
			closeStoryboard.Completed += delegate {
				// Arranged at the new corner's open spot, then pushed out to that corner's closed
				// spot by the translation, the same steps AnimateCornerDockOpen takes.
				ArrangeElement(element, newDock, CornerDockState.CornerDockOpen);
				desiredSize = element.DesiredSize;
				// After the close slide this translation holds its end value of zero, so the
				// element starts exactly at the new corner's closed spot.
				TranslateTransform currentOffset = (TranslateTransform)(element.GetValue(TranslateOffsetProperty));
				relativeOffset = new TranslateTransform();
				reflection = new ScaleTransform();
				reflection.CenterX = desiredSize.Width / 2.0;
				reflection.CenterY = desiredSize.Height / 2.0;
				translateXAnimation = new DoubleAnimation();
				translateYAnimation = new DoubleAnimation();
				translateXAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
				translateYAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
				translateXAnimation.To = 0.0;
				translateYAnimation.To = 0.0;
				switch (newDock) {
					case CornerDock.TopLeftCorner:
						reflection.ScaleX = 1.0;
						reflection.ScaleY = 1.0;
						relativeOffset.X = currentOffset.X - desiredSize.Width - ClosePositionOffset;
						relativeOffset.Y = currentOffset.Y - desiredSize.Height - ClosePositionOffset;
						break;
					case CornerDock.BottomLeftCorner:
						reflection.ScaleX = 1.0;
						reflection.ScaleY = -1.0;
						relativeOffset.X = currentOffset.X - desiredSize.Width - ClosePositionOffset;
						relativeOffset.Y = currentOffset.Y + desiredSize.Height + ClosePositionOffset;
						break;
					case CornerDock.BottomRightCorner:
						reflection.ScaleX = -1.0;
						reflection.ScaleY = -1.0;
						relativeOffset.X = currentOffset.X + desiredSize.Width + ClosePositionOffset;
						relativeOffset.Y = currentOffset.Y + desiredSize.Height + ClosePositionOffset;
						break;
					case CornerDock.TopRightCorner:
						reflection.ScaleX = -1.0;
						reflection.ScaleY = 1.0;
						relativeOffset.X = currentOffset.X + desiredSize.Width + ClosePositionOffset;
						relativeOffset.Y = currentOffset.Y - desiredSize.Height - ClosePositionOffset;
						break;
				}
				reflectionAndOffset = new TransformGroup();
				reflectionAndOffset.Children.Add(reflection);
				reflectionAndOffset.Children.Add(relativeOffset);
				element.RenderTransform = reflectionAndOffset;
				element.SetValue(TranslateOffsetProperty, relativeOffset);
				Storyboard.SetTarget(translateXAnimation, element);
				Storyboard.SetTarget(translateYAnimation, element);
				Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].X"));
				Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].Y"));
				Storyboard openStoryboard = new Storyboard();
				openStoryboard.Children.Add(translateXAnimation);
				openStoryboard.Children.Add(translateYAnimation);
				openStoryboard.Begin();
				// The state becomes open only once the second slide begins; between the two slides
				// it reads closed.
				element.SetValue(CornerDockStateProperty, CornerDockState.CornerDockOpen);
			};
			closeStoryboard.Begin();
			// The element counts as closed for the whole first slide.
			element.SetValue(CornerDockStateProperty, CornerDockState.CornerDockClosed);
		}

		/// <summary>
		/// Slides an element in from its corner's closed spot. It is arranged open, translated out
		/// by its size plus the gap toward the corner, and the translation animates to zero. For a
		/// 100x50 element at the top-left with no leftover offset, the translation starts at
		/// (-120,-70).
		/// </summary>
		private static void AnimateCornerDockOpen(UIElement element, CornerDock dock) {
			ArrangeElement(element, dock, CornerDockState.CornerDockOpen);
			Size desiredSize = element.DesiredSize;
			TranslateTransform currentOffset = (TranslateTransform)(element.GetValue(TranslateOffsetProperty));
			TranslateTransform relativeOffset = new TranslateTransform();
			ScaleTransform reflection = new ScaleTransform();
			reflection.CenterX = desiredSize.Width / 2.0;
			reflection.CenterY = desiredSize.Height / 2.0;
			DoubleAnimation translateXAnimation = new DoubleAnimation();
			DoubleAnimation translateYAnimation = new DoubleAnimation();
			translateXAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
			translateYAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
			translateXAnimation.To = 0.0;
			translateYAnimation.To = 0.0;
			// Signs point away from the panel's inside: negative X for left corners and positive
			// for right, negative Y for top corners and positive for bottom.
			switch (dock) {
				case CornerDock.TopLeftCorner:
					reflection.ScaleX = 1.0;
					reflection.ScaleY = 1.0;
					relativeOffset.X = currentOffset.X - desiredSize.Width - ClosePositionOffset;
					relativeOffset.Y = currentOffset.Y - desiredSize.Height - ClosePositionOffset;
					break;
				case CornerDock.BottomLeftCorner:
					reflection.ScaleX = 1.0;
					reflection.ScaleY = -1.0;
					relativeOffset.X = currentOffset.X - desiredSize.Width - ClosePositionOffset;
					relativeOffset.Y = currentOffset.Y + desiredSize.Height + ClosePositionOffset;
					break;
				case CornerDock.BottomRightCorner:
					reflection.ScaleX = -1.0;
					reflection.ScaleY = -1.0;
					relativeOffset.X = currentOffset.X + desiredSize.Width + ClosePositionOffset;
					relativeOffset.Y = currentOffset.Y + desiredSize.Height + ClosePositionOffset;
					break;
				case CornerDock.TopRightCorner:
					reflection.ScaleX = -1.0;
					reflection.ScaleY = 1.0;
					relativeOffset.X = currentOffset.X + desiredSize.Width + ClosePositionOffset;
					relativeOffset.Y = currentOffset.Y - desiredSize.Height - ClosePositionOffset;
					break;
			}
			TransformGroup reflectionAndOffset = new TransformGroup();
			reflectionAndOffset.Children.Add(reflection);
			reflectionAndOffset.Children.Add(relativeOffset);
			element.RenderTransform = reflectionAndOffset;
			element.SetValue(TranslateOffsetProperty, relativeOffset);
			Storyboard.SetTarget(translateXAnimation, element);
			Storyboard.SetTarget(translateYAnimation, element);
			Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].X"));
			Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].Y"));
			Storyboard sb = new Storyboard();
			sb.Children.Add(translateXAnimation);
			sb.Children.Add(translateYAnimation);
			sb.Begin();
		}

		/// <summary>
		/// Reverse of AnimateCornerDockOpen: the element is arranged at the closed spot first and
		/// translated back onto the open spot. The translation then animates to zero, so the
		/// element slides out past the panel edges.
		/// </summary>
		private static void AnimateCornerDockClose(UIElement element, CornerDock dock) {
			ArrangeElement(element, dock, CornerDockState.CornerDockClosed);
			Size desiredSize = element.DesiredSize;
			TranslateTransform oldOffset = (TranslateTransform)(element.GetValue(TranslateOffsetProperty));
			TranslateTransform relativeOffset = new TranslateTransform();
			ScaleTransform reflection = new ScaleTransform();
			reflection.CenterX = desiredSize.Width / 2.0;
			reflection.CenterY = desiredSize.Height / 2.0;
			DoubleAnimation translateXAnimation = new DoubleAnimation();
			DoubleAnimation translateYAnimation = new DoubleAnimation();
			translateXAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
			translateYAnimation.Duration = TimeSpan.FromMilliseconds(AnimationDuration);
			translateXAnimation.To = 0.0;
			translateYAnimation.To = 0.0;
			// Signs are the opposite of those in AnimateCornerDockOpen for the same corner,
			// because this translation points from the closed spot back to the open one.
			switch (dock) {
				case CornerDock.TopLeftCorner:
					reflection.ScaleX = 1.0;
					reflection.ScaleY = 1.0;
					relativeOffset.X = oldOffset.X + desiredSize.Width + ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y + desiredSize.Height + ClosePositionOffset;
					break;
				case CornerDock.BottomLeftCorner:
					reflection.ScaleX = 1.0;
					reflection.ScaleY = -1.0;
					relativeOffset.X = oldOffset.X + desiredSize.Width + ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y - desiredSize.Height - ClosePositionOffset;
					break;
				case CornerDock.BottomRightCorner:
					reflection.ScaleX = -1.0;
					reflection.ScaleY = -1.0;
					relativeOffset.X = oldOffset.X - desiredSize.Width - ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y - desiredSize.Height - ClosePositionOffset;
					break;
				case CornerDock.TopRightCorner:
					reflection.ScaleX = -1.0;
					reflection.ScaleY = 1.0;
					relativeOffset.X = oldOffset.X - desiredSize.Width - ClosePositionOffset;
					relativeOffset.Y = oldOffset.Y + desiredSize.Height + ClosePositionOffset;
					break;
			}
			TransformGroup reflectionAndOffset = new TransformGroup();
			reflectionAndOffset.Children.Add(reflection);
			reflectionAndOffset.Children.Add(relativeOffset);
			element.RenderTransform = reflectionAndOffset;
			element.SetValue(TranslateOffsetProperty, relativeOffset);
			Storyboard.SetTarget(translateXAnimation, element);
			Storyboard.SetTarget(translateYAnimation, element);
			Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].X"));
			Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath("(UIElement.RenderTransform).Children[1].Y"));
			Storyboard sb = new Storyboard();
			sb.Children.Add(translateXAnimation);
			sb.Children.Add(translateYAnimation);
			sb.Begin();
		}
		#endregion

		#region layout

		/// <summary>
		/// Places one element immediately, without animation, from its corner, its state, its
		/// measured size and the stored panel size. It resets the RenderTransform to the corner's
		/// mirroring alone, dropping any translation an animation added. Example, 400x300 panel,
		/// 100x50 element at the bottom-left: open at (0,250), closed at (-120,320).
		/// </summary>
		private static void ArrangeElement(UIElement element, CornerDock dock, CornerDockState state) {
			// DesiredSize is only meaningful after the element has been measured, so this relies
			// on an earlier measure pass.
			Size desiredSize = element.DesiredSize;
			Size panelSize = (Size)(element.GetValue(PanelSizeProperty));
			Point topLeft = new Point();
			// Mirroring is about the element's centre, so it flips in place without shifting the
			// arranged rectangle.
			ScaleTransform scale = new ScaleTransform();
			scale.CenterX = desiredSize.Width / 2.0;
			scale.CenterY = desiredSize.Height / 2.0;
			// Each closed position puts the element 20 units beyond both panel edges that meet at
			// its corner.
			switch (dock) {
				case CornerDock.TopLeftCorner:
					scale.ScaleX = 1.0; scale.ScaleY = 1.0;
					switch (state) {
						case CornerDockState.CornerDockOpen:
							topLeft.X = 0.0; topLeft.Y = 0.0;
							break;

						case CornerDockState.CornerDockClosed:
							topLeft.X = -desiredSize.Width - ClosePositionOffset; topLeft.Y = -desiredSize.Height - ClosePositionOffset;
							break;
					}
					break;

				case CornerDock.BottomLeftCorner:
					scale.ScaleX = 1.0; scale.ScaleY = -1.0;
					switch (state) {
						case CornerDockState.CornerDockOpen:
							topLeft.X = 0.0; topLeft.Y = panelSize.Height - desiredSize.Height;
							break;

						case CornerDockState.CornerDockClosed:
							topLeft.X = -desiredSize.Width - ClosePositionOffset; topLeft.Y = panelSize.Height + ClosePositionOffset;
							break;
					}
					break;

				case CornerDock.BottomRightCorner:
					scale.ScaleX = -1.0; scale.ScaleY = -1.0;
					switch (state) {
						case CornerDockState.CornerDockOpen:
							topLeft.X = panelSize.Width - desiredSize.Width; topLeft.Y = panelSize.Height - desiredSize.Height;
							break;

						case CornerDockState.CornerDockClosed:
							topLeft.X = panelSize.Width + ClosePositionOffset; topLeft.Y = panelSize.Height + ClosePositionOffset;
							break;
					}
					break;

				case CornerDock.TopRightCorner:
					scale.ScaleX = -1.0; scale.ScaleY = 1.0;
					switch (state) {
						case CornerDockState.CornerDockOpen:
							topLeft.X = panelSize.Width - desiredSize.Width; topLeft.Y = 0.0;
							break;

						case CornerDockState.CornerDockClosed:
							topLeft.X = panelSize.Width + ClosePositionOffset; topLeft.Y = -desiredSize.Height - ClosePositionOffset;
							break;
					}
					break;
			}
			element.RenderTransform = scale;
			// Arranged at its desired size, not stretched to fill the panel.
			element.Arrange(new Rect(topLeft, desiredSize));
		}

		/// <summary>
		/// Each child may take the whole available size. The size returned comes from the base
		/// class, so the children's sizes do not add to what the panel reports.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize) {
			foreach (UIElement element in Children) {
				element.Measure(availableSize);
			}
			return (base.MeasureOverride(availableSize));
		}

		/// <summary>
		/// The panel size is stored on each child before arranging it, because ArrangeElement reads
		/// it from the child. Every layout pass re-places each child from its stored corner and
		/// state, replacing any translation group an animation set.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize) {
			foreach (UIElement element in Children) {
				element.SetValue(PanelSizeProperty, finalSize);
				CornerDock elementCornerDock = GetCornerDock(element);
				CornerDockState elementCornerDockState = GetCornerDockState(element);
				ArrangeElement(element, elementCornerDock, elementCornerDockState);
			}
			// The panel always takes all the space it is given.
			return (finalSize);
		}

		#endregion
	}
}
