/*
 * Holds a named range of indices with an expanded flag, where StartIndex and EndIndex bound the
 * range inclusively.
 */
using System;

namespace Theta
{
    public class clsElementGroup
    {
        private int startIndex;
        private int endIndex;
        private bool isExpanded;
        private string name;

        public clsElementGroup(int startingIndex, int endingIndex, string groupName, bool expanded)
        {
            startIndex = startingIndex;
            endIndex = endingIndex;
            name = groupName;
            isExpanded = expanded;
        }

        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }

        public int EndIndex
        {
            get { return endIndex; }
            set { endIndex = value; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Span
        {
            // The count includes both ends: start 2 and end 5 give 4, and equal indices give 1.
            get { return endIndex - startIndex + 1; }
        }
    }
}
