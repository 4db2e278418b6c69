using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using mivaVel.Extensions;
using mivaVel.Input;

namespace mivaVel.Controls
{
    /// <summary>
    /// Provides information about the TouchCloner.CloneAdded event.
    /// </summary>
    public sealed class TouchClonerEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a read-only TouchClonerEventArgs instance.
        /// </summary>
        /// <param name="clone">A clone object.</param>
        public TouchClonerEventArgs(object clone)
        {
            if (clone != null)
                m_clone = clone;
            else
                m_clone = null;
        }

        /// <summary>
        /// Gets the clone object.
        /// </summary>
        public object Clone
        {
            get { return m_clone; }
        }

        #region Private members
        private object m_clone;
        #endregion
    }

    /// <summary>
    /// Represents a sprite cloner that takens a model UIElement and will spawn <see cref="UIElement"/>s that will follow
    /// touch contacts after those touch contacts occur.
    /// </summary>
    /// <remarks>By default, TouchCloner will search for a suitable container for its Parent by climbing the element
    /// tree. Otherwise, you can specify something more specific through the <see cref="TouchCloner.TouchCloner(UIElement, ICloneable, Panel)"/>
    /// constructor.</remarks>
    public class TouchCloner : UserControl
    {
        /// <summary>
        /// Create a new TouchCloner.
        /// </summary>
        public TouchCloner(UIElement model) : this(model, null, null) { }

        /// <summary>
        /// Create a new TouchCloner.
        /// </summary>
        public TouchCloner(UIElement model, ICloneable source) : this(model, source, null) { }

        /// <summary>
        /// Create a new TouchCloner.
        /// </summary>
        /// <param name="model">The model to use with this cloner.</param>
        /// <param name="source">Typically if the model is not already an ICloneable, pass an ICloneable source here to create new clones.</param>
        /// <param name="cloneContainer">What container to use to put new clones into.</param>
        public TouchCloner(UIElement model, ICloneable source, Panel cloneContainer)
        {
            m_model = model;
            m_source = source;
            m_cloneContainer = cloneContainer;

            Initialize();
        }

        #region Public properties
        /// <summary>
        /// Gets or sets a new ICloneable source - an object to use for duplicating your cloning-source-model. (You might
        /// want to use this if you can't modify the base parameter into becoming ICloneable yourself; i.e. if it came from a referenced DLL.)
        /// </summary>
        public ICloneable Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        /// <summary>
        /// Set what container this TouchCloner will use to stash clones into.
        /// </summary>
        public Panel CloneContainer
        {
            set { m_cloneContainer = value; }
        }
        #endregion

        #region Public events
        /// <summary>
        /// Occurs when a clone has been added to the container being used.
        /// </summary>
        public event TouchClonerEventHandler CloneAdded;
        #endregion

        #region Private members
        private UIElement m_model = null;
        private ICloneable m_source = null;
        private Panel m_cloneContainer = null;
        private Border m_border = new Border();

        // cache to know which touch contacts are being captured for this cloner and its children
        private Dictionary<int, TouchContact> m_capturedTouchContacts = new Dictionary<int, TouchContact>();
        #endregion

        #region Private event handlers
        private void TouchCloner_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Both are required. Until Loaded supplies a container, touches on the cloner do
            // nothing.
            if (m_source != null && null != m_cloneContainer)
            {
                // A clone that is not a UIElement is ignored.
                UIElement newUIElement = m_source.Clone() as UIElement;

                if (null != newUIElement)
                {
                    // release the contact with the temporary cloner
                    e.TouchContact.Release();

                    // capture it with the new element
                    e.TouchContact.Capture(newUIElement);

                    // add the element
                    m_cloneContainer.Children.Add(newUIElement);

                    // try to cast to interactive control to center in container
                    InteractiveControl asInteractive = newUIElement as InteractiveControl;

                    if (null != asInteractive)
                    {
                        // This centres the clone under the finger. For a touch at (300, 200) and a
                        // probable size of 100 x 60, the translation is (250, 170).
                        Point newTranslation = e.TouchContact.GetPosition(m_cloneContainer);

                        asInteractive.TranslateTransform.X = newTranslation.X - (asInteractive.GetProbableWidth()) / 2;
                        asInteractive.TranslateTransform.Y = newTranslation.Y - (asInteractive.GetProbableHeight()) / 2;
                        asInteractive.NotifyTranslateTransformUpdated();
                        asInteractive.AssignNextZIndex();
                    }

                    if (null != CloneAdded)
                        CloneAdded(this, new TouchClonerEventArgs(newUIElement));
                }
            }
        }
        #endregion

        #region Private methods (Initialize)
        private void Initialize()
        {
            // With no model there is no content and no touch handler, so the cloner never clones.
            if (null == m_model)
            { }

            else
            {
                // disable model's hit tests
                m_model.IsHitTestVisible = false;

                // set border to this
                m_border.Background = new SolidColorBrush(Colors.Transparent);
                m_border.Child = m_model;

                // set the content
                this.Content = m_border;

                // if no source exists, cast clone to it
                if (null == m_source)
                {
                    // An explicit source takes priority. If neither is ICloneable, m_source stays
                    // null and no clones are made.
                    m_source = m_model as ICloneable;
                }

                // try to set the parent to the container
                if (null == m_cloneContainer)
                {
                    RoutedEventHandler handler = null;
                    // Parent is null in the constructor, so the container is resolved at load. It
                    // is re-checked there because CloneContainer may have been set in the
                    // meantime. A parent that is not a Panel leaves it null.
                    handler = delegate(object sender, RoutedEventArgs e)
                    {
                        if (null == m_cloneContainer)
                        {
                            m_cloneContainer = this.Parent as Panel;
                        }
                    };

                    this.Loaded += handler;
                }

                // add contact down handler
                TouchInputManager.AddTouchContactDownHandler(this, TouchCloner_TouchContactDown);
            }
        }
        private void TouchCloner_Loaded(object sender, RoutedEventArgs e)
        {
            if (null == m_cloneContainer)
            {
                m_cloneContainer = this.Parent as Panel;
            }
        }
        #endregion
    }
}
