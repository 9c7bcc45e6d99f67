using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace C1.Phone
{
    partial class C1ListBox
    {
        /// <summary>
        /// Initializes the new instance of the C1ListBox class.
        /// </summary>
        public C1ListBox()
        {
            // Subscribes to gestures here in the constructor, before any template exists.
            DefaultStyleKey = typeof(C1ListBox);

            SetCustomDefaultValues();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application
        /// code or internal processes (such as a rebuilding layout pass) call 
        /// System.Windows.Controls.Control.ApplyTemplate().  In simplest terms, 
        /// this means the method is called just before a UI element displays in 
        /// an application. For more information, see Remarks. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            // OnApplyTemplate is overriden in order to connect named parts with corresponding properties and vice versa.
            string errorsStr = string.Empty;

            // Base processing runs first so that template children can be looked up.
            base.OnApplyTemplate();

            _isLoaded = true;

            // Required part: if it is missing, errorsStr is filled and the method throws at run
            // time below.
            _elementScrollViewer = GetTemplateChild<ScrollViewer>(ScrollViewerElementName, true, ref errorsStr);

            if (_elementScrollViewer != null)
            {
                InitializeScrollViewerPart();
            }

            if (!string.IsNullOrEmpty(errorsStr))
            {
                // With no template at all it returns quietly, and in the designer missing parts
                // are tolerated; otherwise a template without the ScrollViewer part is an error.
                _isLoaded = false;
                if (Template == null) { return; }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ListBox.\nDetails: {0}", errorsStr));
                }
            }
        }

        #region utils
        /// <summary>
        /// Gets the control that is named elementName and has the expected type.
        /// </summary>
        /// <typeparam name="T">The expected type of the named element.</typeparam>
        /// <param name="childName">The name of the element.</param>
        /// <param name="required">True iff the element is required. If false and element is missing, errors string will not be changed.</param>
        /// <param name="errors">The string containing information about an error.</param>
        /// <returns>The element if found; otherwise, null.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors)
            where T : class
        {
            var child = GetTemplateChild(childName);
            // Appends to errors only when a required part is missing or of the wrong type; the
            // result is null in those cases.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion
    }
}
