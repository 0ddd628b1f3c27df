/*
 * Animal-creation ability settings; adds nothing to the aspect ability base.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Giants.Settings
{
    public class CreateAnimalSettings : AspectAbilitySettings
    {
    }
}
