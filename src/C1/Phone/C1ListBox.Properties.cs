using System.Windows.Controls;
using System.Windows;

namespace C1.Phone
{
    partial class C1ListBox
    {
        #region ScrollViewer invariant properties
        #endregion ScrollViewer invariant properties

        #region ScrollViewer rerouted properties
        #endregion ScrollViewer rerouted properties

        #region ListBox specific properties
        #endregion ListBox specific properties
    }
}
