/*
 * Debug output helpers: e writes an exception's stack trace, and d writes a message prefixed with
 * "DEBUG MSG: ".
 */
using System;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;

namespace MyUnits
{
    public class D
    {
       public static void e(Exception e)
       {
           System.Diagnostics.Debug.WriteLine(e.StackTrace);
       }

       public static void d(string s)
       {
           System.Diagnostics.Debug.WriteLine("DEBUG MSG: " + s);
       }
    }
}
