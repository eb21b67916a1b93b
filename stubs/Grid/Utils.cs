// Stand-in for the commercial grid library (not the real library): the utility types that
// src/XtraGrid.cs and src/Engines/DataImport.cs call.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Utils
{
    /// <summary>
    /// Only True and False here; DevExpress's DefaultBoolean also has a Default member.
    /// </summary>
    public enum DefaultBoolean { True, False }

    /// <summary>Lets the owner replace a cell's tooltip text before it shows.</summary>
    public class ToolTipController : Component
    {
        public ToolTipController(IContainer container) => container?.Add(this);

        public int AutoPopDelay { get; set; } = 5000;

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        internal string GetText(object info, string text)
        {
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs { Info = new ToolTipControlInfo(info, text) };
            GetActiveObjectInfo?.Invoke(this, args);
            return args.Info?.Text;
        }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControlInfo Info { get; set; }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public object Object { get; }
        public string Text { get; set; }
    }
}

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}

namespace DevExpress.Data
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Carries no data in this stub, unlike DevExpress's selection args, which give the change
    /// action and the row.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs { }
}
