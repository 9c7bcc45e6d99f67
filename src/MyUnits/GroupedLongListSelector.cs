/*
 * Declares a LongListSelector subclass that adds no members of its own.
 */
using Microsoft.Phone.Controls;
using System.Windows;

namespace MyUnits
{
    public class GroupedLongListSelector : LongListSelector
    {
    }

}
