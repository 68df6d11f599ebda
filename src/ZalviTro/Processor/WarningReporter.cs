namespace ZalviTro.Processor
{
    /// <summary>
    /// Receives the warnings and errors raised while a rule runs (see UserWarnings).
    /// </summary>
    interface WarningReporter
    {
        void SendWarning(RookError error);
        void SendError(RookError error);
    }
}
