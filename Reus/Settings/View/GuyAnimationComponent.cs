namespace Reus.Settings.View
{
    /// <summary>
    /// The layered sprites of a villager; an animation's atlas entries are named
    /// "&lt;animation&gt;_&lt;component&gt;". The layers are drawn in this order, the first at the back.
    /// </summary>
    public enum GuyAnimationComponent
    {
        LegBack,
        HandBack,
        Body,
        RespectiveBody,
        LegFront,
        Head,
        Item,
        HandFront,
    }
}
