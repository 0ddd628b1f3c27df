/*
 * Internal color lookup by float position that can notify listeners before and after its
 * properties change.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation;

namespace QuaviBex
{
    interface IColorTransition : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        Color this[float t] { get; }
    }
}
