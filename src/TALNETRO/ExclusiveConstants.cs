namespace TALNETRO
{
    /// <summary>
    /// Build switches of this platform build: the single-game platform, without the cross-promo
    /// capture mode.
    /// </summary>
    public static class ExclusiveConstants
    {
        // PlatformPanelManager is the platform controller when true, SceneManager when false.
        public const bool SINGLE_GAME_PLATFORM = true;

        public const bool CAPTURE_CROSS_PROMO_MODE = false;
    }
}
