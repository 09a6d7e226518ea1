/*
 * Carries a dragged tab's index plus URL and title as drag data; the constructor sets both strings
 * to empty rather than null.
 */
using System;

namespace Browser.Boon.Control
{
    /// <summary>
    /// DropEffect.Move(ドラッグ中)の時にDragEventArgsのDataで渡されるデータ
    /// </summary>
    public struct TabBrowserDragDropData
    {
        public string Url;
        public string Title;
        public int Index;

        public TabBrowserDragDropData(int index)
        {
            Index = index;
            Url = "";
            Title = "";
        }
    }
}
