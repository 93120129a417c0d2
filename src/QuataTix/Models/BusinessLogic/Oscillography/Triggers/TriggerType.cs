namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    /// <summary>
    /// Trigger types that depend on the source signal, with the TRGTYP codes Trigger uses: the
    /// edge triggers, which fire on a digital input (a bit of a logic source) going high or low.
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// Rising edge (TRGTYP 1).
        /// </summary>
        DigitalInputHigh = 1,

        /// <summary>
        /// Falling edge (TRGTYP 2).
        /// </summary>
        DigitalInputLow = 2
    }
}
