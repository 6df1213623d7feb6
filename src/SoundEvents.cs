/// <summary>
/// The game's sound event and bank names (the part after the last '/' is what Wwise receives).
/// </summary>
public static class SoundEvents
{
    /// <summary>
    /// Bank names rather than events: after the last '/', Wwise receives "Game" here and "Map" on
    /// the next line, while the "Banks/" prefix keeps them apart from the "Events/" entries below.
    /// </summary>
    public const string BANK_GAME = "Banks/Game";
    public const string BANK_MAP = "Banks/Map";
    /// <summary>
    /// Every entry from here on is "Events/Play_" plus a name, and Wwise receives the part after
    /// '/', so this one arrives as "Play_Board_Reshuffle". Each constant's name is that rest in
    /// upper case, as BOARD_RESHUFFLE is Board_Reshuffle, except the placeholder entry further
    /// down.
    /// </summary>
    public const string BOARD_RESHUFFLE = "Events/Play_Board_Reshuffle";
    public const string DRAG_PAPER = "Events/Play_Drag_Paper";
    public const string LAYERED_BLOCKER_DESTROY = "Events/Play_Layered_Blocker_Destroy";
    public const string LAYERED_BLOCKER_HIT = "Events/Play_Layered_Blocker_Hit";
    public const string MAP_OPEN_BOX = "Events/Play_Map_Open_Box";
    public const string MAP_REMOVE_PAPER = "Events/Play_Map_Remove_Paper";
    /// <summary>
    /// Music entries are ordinary Play_ events like the effects, with no bank of their own: the
    /// fade-out arrives as "Play_Music_Fade_Out", and scene music is Play_Music_Scene_ plus a name
    /// such as Game, Map or Splash.
    /// </summary>
    public const string MUSIC_FADE_OUT = "Events/Play_Music_Fade_Out";
    public const string MUSIC_INIT = "Events/Play_Music_Init";
    public const string MUSIC_RETRY_LEVEL = "Events/Play_Music_Retry_Level";
    public const string MUSIC_SCENE_GAME = "Events/Play_Music_Scene_Game";
    public const string MUSIC_SCENE_GAME_LOSE = "Events/Play_Music_Scene_Game_Lose";
    public const string MUSIC_SCENE_GAME_WIN = "Events/Play_Music_Scene_Game_Win";
    public const string MUSIC_SCENE_MAP = "Events/Play_Music_Scene_Map";
    public const string MUSIC_SCENE_MAP_EDIT_MODE = "Events/Play_Music_Scene_Map_Edit_Mode";
    public const string MUSIC_SCENE_SPLASH = "Events/Play_Music_Scene_Splash";
    public const string NORMAL_TILE_BLOCKER_HIT = "Events/Play_Normal_Tile_Blocker_Hit";
    public const string PIPE_LEAK_START = "Events/Play_Pipe_Leak_Start";
    public const string PIPE_LEAK_STOP = "Events/Play_Pipe_Leak_Stop";
    public const string POWER_UP_HAMMER = "Events/Play_Power_Up_Hammer";
    /// <summary>
    /// Activation and creation entries come in parallel sets: bomb, color bomb, directional and
    /// objective destroyer each have a creation event, and the objective destroyer's activation is
    /// split into INIT and FINISH events.
    /// </summary>
    public const string TILE_ACTIVATION_BOMB = "Events/Play_Tile_Activation_Bomb";
    public const string TILE_ACTIVATION_COLOR_BOMB = "Events/Play_Tile_Activation_Color_Bomb";
    public const string TILE_ACTIVATION_DIRECTIONAL = "Events/Play_Tile_Activation_Directional";
    public const string TILE_ACTIVATION_DOUBLE_BOMB = "Events/Play_Tile_Activation_Double_Bomb";
    public const string TILE_ACTIVATION_DOUBLE_COLOR_BOMB = "Events/Play_Tile_Activation_Double_Color_Bomb";
    public const string TILE_ACTIVATION_DOUBLE_OBJECTIVE_DESTROYER = "Events/Play_Tile_Activation_Double_Objective_Destroyer";
    public const string TILE_ACTIVATION_OBJECTIVE_DESTROYER_FINISH = "Events/Play_Tile_Activation_Objective_Destroyer_Finish";
    public const string TILE_ACTIVATION_OBJECTIVE_DESTROYER_INIT = "Events/Play_Tile_Activation_Objective_Destroyer_Init";
    public const string TILE_BARREL_BREAK = "Events/Play_Tile_Barrel_Break";
    public const string TILE_BARREL_HIT = "Events/Play_Tile_Barrel_Hit";
    public const string TILE_CREATION_BOMB = "Events/Play_Tile_Creation_Bomb";
    public const string TILE_CREATION_COLOR_BOMB = "Events/Play_Tile_Creation_Color_Bomb";
    public const string TILE_CREATION_DIRECTIONAL = "Events/Play_Tile_Creation_Directional";
    public const string TILE_CREATION_OBJECTIVE_DESTROYER = "Events/Play_Tile_Creation_Objective_Destroyer";
    public const string TILE_DESTROY_EXPLOSION = "Events/Play_Tile_Destroy_Explosion";
    public const string TILE_DESTROY_NORMAL = "Events/Play_Tile_Destroy_Normal";
    public const string TILE_DESTROY_OBJECTIVE = "Events/Play_Tile_Destroy_Objective";
    public const string TILE_FALL = "Events/Play_Tile_Fall";
    public const string TILE_HINT = "Events/Play_Tile_Hint";
    public const string TILE_HONEY_BREAK = "Events/Play_Tile_Honey_Break";
    public const string TILE_HONEY_MATCH = "Events/Play_Tile_Honey_Match";
    /// <summary>
    /// The two honey pops are separate events that differ only in the trailing digit,
    /// "Play_Tile_Honey_Pop_1" and "Play_Tile_Honey_Pop_2".
    /// </summary>
    public const string TILE_HONEY_POP_1 = "Events/Play_Tile_Honey_Pop_1";
    public const string TILE_HONEY_POP_2 = "Events/Play_Tile_Honey_Pop_2";
    public const string TILE_OBJECTIVE_GOAL = "Events/Play_Tile_Objective_Goal";
    public const string TILE_OBJECTIVE_GOAL_COMPLETE = "Events/Play_Tile_Objective_Goal_Complete";
    public const string TILE_WINE_BOTTLE = "Events/Play_Tile_Wine_Bottle";
    public const string TILE_WINE_CRATE = "Events/Play_Tile_Wine_Crate";
    public const string UI_BUTTON_CLICK = "Events/Play_Ui_Button_Click";
    public const string UI_BUTTON_CLOSE = "Events/Play_Ui_Button_Close";
    /// <summary>
    /// A format template rather than a name: string.Format fills {0}, so an argument "X" gives
    /// "Events/Play_Ui_Character_Foreground_X", and Wwise then receives
    /// "Play_Ui_Character_Foreground_X".
    /// </summary>
    public const string UI_CHARACTER_FOREGROUND_ = "Events/Play_Ui_Character_Foreground_{0}";
    public const string UI_NEW_TASK = "Events/Play_Ui_New_Task";
    /// <summary>
    /// Entries run in ordinal order of constant name, so WINDOW_CLEAN sorts before WIN_BOARD_COIN
    /// because 'D' comes before '_'.
    /// </summary>
    public const string WINDOW_CLEAN = "Events/Play_Window_Clean";
    public const string WIN_BOARD_COIN = "Events/Play_Win_Board_Coin";
    public const string WIN_COIN_UP = "Events/Play_Win_Coin_Up";
    public const string WIN_CONFETTI = "Events/Play_Win_Confetti";
    public const string WIN_STAR = "Events/Play_Win_Star";
    public const string WIN_STAR_UP = "Events/Play_Win_Star_Up";
    public const string WIN_WELL_DONE = "Events/Play_Win_Well_Done";
}
