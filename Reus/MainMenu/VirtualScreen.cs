/*
 * A centred scale panel that keeps the index it was created with.
 */
using System;
using Reus.View.UI;

namespace Reus.MainMenu
{
    class VirtualScreen : ScalePanel
    {
        public Int32 Index { get; private set; }

        public VirtualScreen(Int32 idx)
        {
            Index = idx;

            HorizontalAlignment = QuaviBex.UI.HorizontalAlignment.Center;
            VerticalAlignment = QuaviBex.UI.VerticalAlignment.Center;
        }
    }
}
