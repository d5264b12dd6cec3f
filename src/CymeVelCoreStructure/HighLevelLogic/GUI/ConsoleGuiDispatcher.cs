using System;
using System.Collections.Generic;
using Utils;

namespace CymeVelCoreStructure.HighLevelLogic.GUI
{
    /// <summary>
    /// User interface of a back end without front end: posts go to the log and the console.
    /// </summary>
    public class ConsoleGuiDispatcher : IGuiDispatcher, IGui
    {
        private readonly List<CollectedError> errors = new List<CollectedError>();

        public IGui GetGui(GuiProviderContext context)
        {
            return this;
        }

        public void PostBackgroundMessage(Exception exception, CollectedError.Subsystem subsystem)
        {
            lock (errors)
            {
                errors.Add(new CollectedError(exception));
            }
            Logger.WriteText("{0} error: {1}", subsystem, exception.Message);
        }

        public void PostExceptionNotRaised(Type exceptionType)
        {
            lock (errors)
            {
                errors.RemoveAll(error => exceptionType.IsInstanceOfType(error.Exception));
            }
        }
    }
}
