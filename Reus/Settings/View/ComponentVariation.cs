namespace Reus.Settings.View
{
    /// <summary>
    /// A component drawn from Number numbered variants ("Walk_Head01" …), e.g. one per head.
    /// </summary>
    public class ComponentVariation
    {
        public GuyAnimationComponent Component { get; set; }

        public int Number { get; set; }
    }
}
