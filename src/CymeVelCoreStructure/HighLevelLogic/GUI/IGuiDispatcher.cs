namespace CymeVelCoreStructure.HighLevelLogic.GUI
{
    /// <summary>
    /// Gives the user interface of a context.
    /// </summary>
    public interface IGuiDispatcher
    {
        /// <summary>
        /// Returns the user interface of the context.
        /// </summary>
        IGui GetGui(GuiProviderContext context);
    }
}
