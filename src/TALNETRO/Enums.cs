namespace TALNETRO
{
    /// <summary>
    /// The platform's scenes: LOAD while the app starts, MAIN for the platform panels, GAME while
    /// the mini game is played.
    /// </summary>
    public enum SCENE
    {
        LOAD,
        MAIN,
        GAME
    }

    /// <summary>
    /// The panels of the main scene that PanelManager opens.
    /// </summary>
    public enum PANEL
    {
        START,
        FIRST_TUTORIAL,
        LOGIN_CHOICE,
        REGISTER_CHOICE,
        REGISTER_EMAIL,
        GUEST_REGISTER_EMAIL,
        LOGIN_EMAIL,
        LOGIN_GUEST,
        FORGOT,
        AGREEMENT,
        TALNETRO_VORTEX,
        GAME_SELECTION,
        INVITE_STATUS
    }

    /// <summary>
    /// The kinds of popup ForegroundManager opens.
    /// </summary>
    public enum POPUP
    {
        SIMPLE_DIALOG,
        TICKET_EARNED,
        VERSION_AVAILABLE,
        VERSION_NEED,
        NO_INTERNET,
        EMAIL_FAIL,
        FB_FAILED,
        CHARITY
    }

    /// <summary>
    /// How many buttons a popup shows: NONE keeps the buttons its texts name, ONE shows only the
    /// first.
    /// </summary>
    public enum BUTTON_NUM
    {
        NONE,
        ONE
    }

    /// <summary>
    /// The platform's games; this build holds one.
    /// </summary>
    public enum GameId
    {
        Slot001
    }
}
