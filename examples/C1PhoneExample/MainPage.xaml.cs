/*
 * Fills the list with a hundred numbered strings and writes the content of each tapped item into a
 * text block.
 */
using System.Linq;
using C1.Phone;
using Microsoft.Phone.Controls;

namespace C1PhoneExample
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
            listBox.ItemsSource = Enumerable.Range(1, 100).Select(i => "Item " + i).ToList();
            // The handler casts the sender to C1ListBoxItem, so the sender must be the tapped
            // container.
            listBox.ItemTap += (s, e) => selectionText.Text = "Tapped " + ((C1ListBoxItem)s).Content;
        }
    }
}
