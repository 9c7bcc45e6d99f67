/*
 * Flattens any enumerable into one sequence of header rows and item rows for selectorMain.
 * GetGroupNameFunc assigns each item to a group, and the optional FormatGroupNameFunc turns a
 * group name and its members into header text. Setting ItemsSource or either delegate rebuilds the
 * rows, but nothing is built until both the source and the group function are set. Groups appear
 * in the order they are first seen, and items keep their source order inside each group.
 * GroupedListItemTemplateSelector picks the Header or Item template through each row's owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MyUnits
{
    public partial class GroupedListBox : UserControl
    {
        /// <summary>
        /// One display row: a header row has IsGroup true and a Header text, while an item row
        /// carries the source object in Item.
        /// </summary>
        public class GroupedListItem
        {
            public bool IsGroup { get; set; }

            public string Header { get; set; }

            public object Item { get; set; }

            public GroupedListBox owner { get; set; }
        }


        public GroupedListBox()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                D.e(e);
            }
        }


        SelectionChangedEventHandler selectionChanged;
        /// <summary>
        /// Each assignment also subscribes the new handler to selectorMain's event, in place of the
        /// previous one.
        /// </summary>
        public SelectionChangedEventHandler SelectionChanged
        {
            get { return selectionChanged; }
            set
            {
                // Unsubscribing the previous handler first keeps at most one handler attached;
                // removing a null handler has no effect.
                this.selectorMain.SelectionChanged -= selectionChanged;
                selectionChanged = value;
                this.selectorMain.SelectionChanged += selectionChanged;
            }
        }


        IEnumerable itemsSource;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                rebuildItemsSource();
            }
        }
        

        public delegate string FormatGroupNameDelegat(string groupName, List<Object> group);

        FormatGroupNameDelegat formatGroupNameFunc;
        public FormatGroupNameDelegat FormatGroupNameFunc
        {
            get { return formatGroupNameFunc; }
            set
            {
                formatGroupNameFunc = value;
                rebuildItemsSource();
            }
        }


        public delegate string GetGroupNameFuncDelegat(Object item);

        GetGroupNameFuncDelegat getGroupNameFunc;
        public GetGroupNameFuncDelegat GetGroupNameFunc
        {
            get { return getGroupNameFunc; }
            set
            {
                getGroupNameFunc = value;
                rebuildItemsSource();
            }
        }

        #region rebuild itemsSource

        internal void rebuildItemsSource()
        {
            // With no source or no group function, the rows from the previous build stay on
            // display.
            if (ItemsSource == null) return;
            if (GetGroupNameFunc == null) return;

            // The source is enumerated only here, so later changes to it show only after another
            // rebuild.
            this.itemsCollection = new ObservableCollection<GroupedListItem>();
            var itemsByGroup = new Dictionary<string, List<Object>>();
            var groupNames = new List<string>();

            foreach (var item in ItemsSource)
            {
                // The group function must not return null, because a null dictionary key makes
                // ContainsKey throw.
                string groupName = GetGroupNameFunc(item);

                if (!itemsByGroup.ContainsKey(groupName)) itemsByGroup.Add(groupName, new List<Object>());

                itemsByGroup[groupName].Add(item);

                // groupNames keeps the first-seen order: categories A, B, A give the rows header
                // A, both A items, header B, then the B item.
                if (groupNames.FirstOrDefault(x => x == groupName) == null)
                    groupNames.Add(groupName);
            }


            foreach (var groupName in groupNames)
            {
                string header = groupName;
                // The formatter receives the whole member list, so it can show a count.
                if (formatGroupNameFunc != null) header = formatGroupNameFunc(header, itemsByGroup[groupName]);

                itemsCollection.Add(new GroupedListItem()
                {
                    Header = header,
                    IsGroup = true,
                    owner = this
                });

                foreach (var item in itemsByGroup[groupName])
                    itemsCollection.Add(new GroupedListItem()
                    {
                        IsGroup = false,
                        Item = item,
                        owner = this
                    });

            }

            // Header rows sit in the same flat sequence as item rows; they are not separate groups
            // of the selector.
            this.selectorMain.IsFlatList = true;
            this.selectorMain.ItemsSource = this.itemsCollection;
        }


        ObservableCollection<GroupedListItem> itemsCollection;


        public DataTemplate headerTemplate;
        /// <summary>
        /// GroupedListItemTemplateSelector returns this template for header rows.
        /// </summary>
        public DataTemplate Header
        {
            get { return headerTemplate; }
            set
            {
                this.headerTemplate = value;

            }
        }

        public DataTemplate itemTemplate;
        /// <summary>
        /// GroupedListItemTemplateSelector returns this template for item rows.
        /// </summary>
        public DataTemplate Item
        {
            get;
            set;
        }

        #endregion

    }
}
