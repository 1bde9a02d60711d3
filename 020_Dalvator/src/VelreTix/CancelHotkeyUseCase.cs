namespace VelreTix
{
    // class name does no reflect current implementation of the functionality
    // -----------------
    // reset current hotkey to empty
    // -----------------
    internal class CancelHotkeyUseCase
    {
        private readonly SkrHotkeyController hkController;

        public CancelHotkeyUseCase(SkrHotkeyController hkController)
        {
            this.hkController = hkController;
        }

        /// <summary>
        /// This unregisters and empties the hotkey, notifies listeners, then focuses the box so the
        /// user can type a new combination.
        /// </summary>
        internal void Execute()
        {
            AppLogger.Logger.Info(GetType().Name + ": Start");
            AppLogger.Logger.Info("CancelHotkeyUseCase: " + hkController.Name);

            hkController.Clear();
            hkController.SetFocus();

            AppLogger.Logger.Info(GetType().Name + ": End");
        }
    }
}
