/*
 * Shows a filtered, highlighted list of words from a given list that match typed text, and tracks
 * which word counts as the current choice. UpdateListBoxItems rebuilds the list on each call and
 * picks a highlighted entry; a user click on an item calls item_Selected. Both write
 * selectedEntry, which SelectedEntry exposes, and raise the ItemSelectedCallback or
 * EmptyListCallback events with null sender and arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlIntellisense.xaml
    /// </summary>
    public partial class ctlIntellisense : UserControl
    {
        public delegate void IntellisenseDelegate();
        
        private Brush backBrush = Brushes.LightBlue;

        private List<String> dictionary;
        private String selectedEntry;
        
        public ctlIntellisense()
        {
            InitializeComponent();
        }

        public ctlIntellisense(List<String> dictionary)
            : this()
        {
             this.dictionary = dictionary;
        }

        public ListBox Listbox
        {
            get { return listbox; }
        }

        public String SelectedEntry
        {
            get { return selectedEntry; }
        }

        /// <summary>
        /// Needs the constructor that takes the word list; with the parameterless one, dictionary
        /// stays null. The match ignores case and checks substrings. Of the entries that start with
        /// the text, the last one in list order is highlighted. If none do, the first match is
        /// highlighted. If nothing matches, selectedEntry becomes the raw text. Example: list
        /// {"Sine","Cosine","Sinh"} and text "sin" lists all three and highlights "Sinh". Empty
        /// text matches every entry and picks the last.
        /// </summary>
        public void UpdateListBoxItems(String str)
        {
            String lowstr = str.ToLower();
            
            int cnt = dictionary.Count;
            listbox.Items.Clear();
            
            String currItem = "";
            for (int i = 0; i < cnt; i++)
            {
                String str2 = dictionary[i].ToLower();

                if (str2.Contains(lowstr))
                {
                    ListBoxItem itm = new ListBoxItem();
                    TextBlock tb = new TextBlock();
                    tb.Text = dictionary[i];
                    itm.Content = tb;
                    itm.Selected += new RoutedEventHandler(item_Selected);
                    listbox.Items.Add(itm);

                    if (str2.StartsWith(lowstr))
                    {
                        listbox.ScrollIntoView(itm);
                        currItem = dictionary[i];
                    }
                }
            }

            // Highlighting only sets the item background; it does not select the item in the
            // ListBox. Every item whose text equals the chosen word is highlighted, so duplicate
            // entries are all highlighted.
            bool itemPicked = false;
            for (int i = 0; i < listbox.Items.Count; i++)
            {
                ListBoxItem item = listbox.Items[i] as ListBoxItem;
                TextBlock txt = item.Content as TextBlock;

                if (txt.Text == currItem)
                {
                    item.Background = backBrush;
                    selectedEntry = txt.Text;
                    itemPicked = true;
                }
                else
                    item.Background = Brushes.White;
            }

            if (listbox.Items.Count == 0)
            {
                selectedEntry = str;
                if (EmptyListCallback != null)
                    EmptyListCallback(null, null);                
            }
            else
            {
                if (!itemPicked)
                {
                    ListBoxItem item = listbox.Items[0] as ListBoxItem;
                    listbox.ScrollIntoView(item);
                    item.Background = backBrush;
                    selectedEntry = ((TextBlock)item.Content).Text;
                }
            }
        }

        /// <summary>
        /// The clicked item's text becomes selectedEntry only when a handler is attached to
        /// ItemSelectedCallback.
        /// </summary>
        private void item_Selected(object sender, RoutedEventArgs e)
        {
            if (ItemSelectedCallback != null)
            {
                ListBoxItem item = sender as ListBoxItem;
                TextBlock tb = item.Content as TextBlock;
                selectedEntry = tb.Text;

                if (ItemSelectedCallback != null)
                    ItemSelectedCallback(null, null);
            }
        }

        public event EventHandler ItemSelectedCallback;
        public event EventHandler EmptyListCallback;
    }
}
