namespace EffectConfigModule.SpectrumHelp
{
    /// <summary>
    /// Signature for a parameterless update notification.
    /// </summary>
    public delegate void OnUpdateEventHandler();
}
