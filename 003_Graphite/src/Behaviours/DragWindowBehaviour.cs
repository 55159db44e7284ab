/*
 * A Blend behaviour for a Window that lets the user drag the window by pressing the left mouse
 * button on it. On attach, and again whenever AttachToObject changes, it finds the hosting window,
 * unhooks the element it hooked before, and subscribes its mouse handler there. The handler moves
 * the window only when IsEnabled is true, the press is a single click and the window is not
 * maximized.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Graphite.Behaviours {
    public class DragWindowBehaviour : Behavior<Window> {

        /// <summary>
        /// Defaults to true, so dragging works unless a binding or setter turns it off.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled", typeof (bool), typeof (DragWindowBehaviour), new PropertyMetadata(true));

        public bool IsEnabled {
            get { return (bool) GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Has no default value, so it starts false; the value itself is never read, and any change
        /// just re-runs the hookup.
        /// </summary>
        public static readonly DependencyProperty AttachToObjectProperty = DependencyProperty.Register
        (
            "AttachToObject", typeof(bool), typeof(DragWindowBehaviour), new PropertyMetadata(OnAttachToObjectChanged)
        );

        public bool AttachToObject {
            get { return (bool)GetValue(AttachToObjectProperty); }
            set { SetValue(AttachToObjectProperty, value); }
        }

        private static void OnAttachToObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DragWindowBehaviour behaviour = d as DragWindowBehaviour;
            
            if(behaviour != null) {
                // AttachToEvent returns at once when the behaviour is not yet attached, so a
                // change made before OnAttached has no effect until OnAttached runs.
                behaviour.AttachToEvent();
            }
        }

        //window being dragged
        private Window window;
        //object being attached to
        private UIElement attachedObject;

        protected override void OnAttached() {
            base.OnAttached();
            AttachToEvent();
        }

        private void AttachToEvent() {
            if(AssociatedObject == null) {
                return;
            }
            
            //detach from previous object
            if(attachedObject != null) {
                // Unsubscribing first keeps the handler from being registered twice when
                // AttachToEvent runs more than once, which would make it fire twice per press.
                attachedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            }

            // Falls back to the associated window itself when GetWindow finds no window.
            window = Window.GetWindow(AssociatedObject) ?? AssociatedObject;

            if(window != null) {
                attachedObject = window;
                attachedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
            }
        }



        private void OnMouseLeftButtonDown(Object sender, MouseButtonEventArgs e) {
            if(window != null && IsEnabled) {
                // ClickCount == 1 leaves double-clicks to other handlers; the button-state check
                // matters because DragMove throws if the left button is not held down.
                if (e.ClickCount == 1 &&
                    window.WindowState != WindowState.Maximized) {
                        if (e.ButtonState != MouseButtonState.Released)
                            window.DragMove();

                }
                
            }
        }
    }
}
