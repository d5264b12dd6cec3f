namespace CymeVelCoreStructure.HighLevelLogic.GUI
{
    /// <summary>
    /// Context whose user interface is asked for.
    /// </summary>
    public enum GuiProviderContext
    {
        InteractiveGui
    }
}
