/*
 * Runs the in-game programming panel on a 1024x768 screen. Players drag command tiles from a
 * palette onto a two-row grid, and pressing Play sends the resulting list of command numbers to
 * the local player's program. Start builds sixteen grid sprites and seeds localProgram with zeros.
 * Update reads raw mouse coordinates to pick up, move, drop and erase tiles and to handle the
 * panel buttons, while OnGUI redraws every grid texture from localProgram each frame and draws
 * tooltips, windows and the help screen. The fields dragState, guiState and helpState are small
 * state machines shared by Update and OnGUI; Update handles no clicks unless guiState is 0.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;

[System.Serializable]
public class MainGameGUI : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Instantiated both for the sixteen grid cells and for each dragged tile, so it must carry a
    /// GUITexture component; every instance's texture is set through that component.
    /// </summary>
    public UnityEngine.GameObject commandGridElementPrefab;
    // Sounds
    public UnityEngine.AudioClip clickSound;
    public UnityEngine.AudioClip dropSound;
    public UnityEngine.AudioClip eraseSound;
    [System.NonSerialized]
    public static int showPlayers;
    [System.NonSerialized]
    public static bool showChat;
    public UnityEngine.GUISkin uLogoSkin;
    public UnityEngine.Texture inGameHelp;
    /// <summary>
    /// Rect of the settings window; the rect returned by GUI.Window is stored back here each frame.
    /// </summary>
    UnityEngine.Rect settingsRect;
    UnityEngine.Texture arrowUp;
    UnityEngine.Texture arrowDown;
    UnityEngine.Texture blankCommand;
    /// <summary>
    /// Flat list of command numbers, eight per grid row. 0 marks an empty cell and 1 to 6 are the
    /// command kinds drawn by CreateDraggable and OnGUI. Start and Reset make it 16 entries, and
    /// the down arrow adds rows of 8, so its length stays a multiple of 8 and at least 16 outside
    /// ShowShadow, which adds one entry and removes it again.
    /// </summary>
    System.Collections.Generic.List<int> localProgram;
    /// <summary>
    /// Loop counter kept as a field and reused by Start, Update, ShowShadow and OnGUI.
    /// </summary>
    int i;
    UnityEngine.GameObject[] commandGrid;
    int currentCommand;
    /// <summary>
    /// Index of the top visible row; the sixteen visible cells are
    /// localProgram[currentCommandLine*8] through localProgram[currentCommandLine*8 + 15].
    /// </summary>
    int currentCommandLine;
    UnityEngine.GameObject dragObj;
    /// <summary>
    /// 0 means idle, 1 means a tile follows the mouse, and 2 is set only while a release is being
    /// resolved, before it returns to 0.
    /// </summary>
    int dragState;
    /// <summary>
    /// 0 is the normal panel, 1 means the settings window is open and 2 means the end-game window
    /// is shown; Update returns at once unless it is 0.
    /// </summary>
    int guiState;
    bool shadow;
    UnityEngine.GameObject shadowPlayer;
    
    MainGame mainGame;
    UnityEngine.Rect endGameRect;
    /// <summary>
    /// When 1, OnGUI draws the full-screen help image instead of the panel, until its Back button
    /// resets it to 0.
    /// </summary>
    int helpState;
    
    public virtual void Start()
    {
        // Server instances disable the component, so Unity stops calling Update and OnGUI; the
        // rest of Start still runs.
        if( Globals.NetworkData != null && Globals.NetworkData.isServer )
        {
            enabled = false;
        }
        
        arrowUp = (UnityEngine.Resources.Load("Textures/Commands/ArrowUp") as UnityEngine.Texture);
        arrowDown = (UnityEngine.Resources.Load("Textures/Commands/ArrowDown") as UnityEngine.Texture);
        blankCommand = (UnityEngine.Resources.Load("Textures/Commands/Blank") as UnityEngine.Texture);
        UnityEngine.GameObject result = null;
        // Cell positions are in viewport units (0 to 1). Each cell moves 0.0684 to the right of
        // the one before, and once x passes 0.9692 the position wraps back to x 0.422 on the lower
        // row at y 0.813.
        float xpos = 0.422f;
        float ypos = 0.905f;
        for( i = 0; i < 16; i++ )
        {
            result = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( commandGridElementPrefab, new UnityEngine.Vector3( 0, 0, 0 ), UnityEngine.Quaternion.identity );
            // OnGUI later looks up each cell by this name, GridElement0 to GridElement15, so the
            // names must stay in step with the indices it uses.
            result.name = ("GridElement" + i);
            (result.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/emptyCommand") as UnityEngine.Texture);
            result.transform.position = new UnityEngine.Vector3( xpos, ypos, 0.1f );
            xpos = xpos + 0.0684f;
            if( !( xpos <= 0.9692f ) )
            {
                xpos = 0.422f;
                ypos = 0.813f;
            }
            // Every cell is parented under the scene object named CommandGUI, which must exist
            // when Start runs.
            result.transform.parent = UnityEngine.GameObject.Find("CommandGUI").transform;
        }
        
        currentCommand = 0;
        currentCommandLine = 0;
        dragState = 0;
        showPlayers = 1;
        showChat = true;
        // Seeds two empty rows. OnGUI reads indices up to currentCommandLine*8 + 15, so the list
        // needs at least 16 entries before the first OnGUI call.
        for( i = 0; i < 16; i++ )
        {
            localProgram.Add(0);
        }
        
        // Only the four listed language values load a message file; any other value loads none,
        // and Globals.Message stays as it was.
        int language = Globals.Language;
        if( language == (int)Globals.SelectLanguage.Greek )
        {
            Utilities.LoadLanguage("Greek.xml");
        }
        else
        {
            if( language == (int)Globals.SelectLanguage.English )
            {
                Utilities.LoadLanguage("English.xml");
            }
            else
            {
                if( language == (int)Globals.SelectLanguage.France )
                {
                    Utilities.LoadLanguage("France.xml");
                }
                else
                {
                    if( language == (int)Globals.SelectLanguage.German )
                    {
                        Utilities.LoadLanguage("German.xml");
                    }
                }
            }
        }
        
        // GameObject.Find returns only active objects, so ShadowPlayer must be active in the
        // scene; it is then hidden until ShowShadow shows it.
        shadowPlayer = UnityEngine.GameObject.Find("ShadowPlayer");
        shadowPlayer.SetActive(false);
        mainGame = ((MainGame)GetComponent(typeof(MainGame)));
        helpState = 0;
    }
    
    /// <summary>
    /// Spawns a floating tile at the mouse, converting pixels to viewport units by dividing by 1024
    /// and 768; for example, mouse (512, 384) gives (0.5, 0.5). It sets the tile's texture for com,
    /// and a com outside 1 to 6 keeps the prefab's own texture. Setting dragState to 1 is what
    /// makes Update move the tile and later resolve its release.
    /// </summary>
    public virtual void CreateDraggable( int com )
    {
        dragObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( commandGridElementPrefab, new UnityEngine.Vector3( (UnityEngine.Input.mousePosition.x / 1024), (UnityEngine.Input.mousePosition.y / 768), 0.1f ), UnityEngine.Quaternion.identity );
        if( com == 1 )
        {
            (dragObj.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programMoveFront") as UnityEngine.Texture);
        }
        else
        {
            if( com == 2 )
            {
                (dragObj.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programMoveBack") as UnityEngine.Texture);
            }
            else
            {
                if( com == 3 )
                {
                    (dragObj.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programAction") as UnityEngine.Texture);
                }
                else
                {
                    if( com == 4 )
                    {
                        (dragObj.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programRotateLeft") as UnityEngine.Texture);
                    }
                    else
                    {
                        if( com == 5 )
                        {
                            (dragObj.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programRotateRight") as UnityEngine.Texture);
                        }
                        else
                        {
                            if( com == 6 )
                            {
                                (dragObj.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programMagic") as UnityEngine.Texture);
                            }
                        }
                    }
                }
            }
        }
        
        // The command number travels in the object's name; DropDraggable parses it back with
        // Int32.Parse.
        dragObj.transform.name = com.ToString();
        dragState = 1;
    }
    
    public virtual void DropDraggable()
    {
        int xindex = UnityEngine.Mathf.FloorToInt((((UnityEngine.Input.mousePosition.x - 412) / 72.625f)));
        if( !( UnityEngine.Input.mousePosition.y <= 614 ) )
        {
            if( !( UnityEngine.Input.mousePosition.y >= 691 ) )
            {
                localProgram[xindex + 8 + (currentCommandLine * 8)] = System.Int32.Parse(dragObj.transform.name);
            }
        }
        
        if( !( UnityEngine.Input.mousePosition.y <= 691 ) )
        {
            if( !( UnityEngine.Input.mousePosition.y >= 768 ) )
            {
                localProgram[xindex + (currentCommandLine * 8)] = System.Int32.Parse(dragObj.transform.name);
            }
        }
        
        if( Globals.sound )
        {
            audio.PlayOneShot(dropSound);
        }
        
        // The floating tile is destroyed whether or not a cell was written, and dragState returns
        // to idle.
        dragState = 0;
        UnityEngine.Object.Destroy(dragObj);
    }
    
    /// <summary>
    /// The click blocks run in a fixed order. A pick-up in the first two blocks sets dragState to
    /// 1, so every later block that tests dragState == 0 skips that same click; a release is
    /// resolved before the button blocks run.
    /// </summary>
    public virtual void Update()
    {
        if( !( guiState == 0 ) )
        {
            return;
        }
        
        // The panel reacts to input only while the game is running.
        if( !( MainGame.gameState == GameState.GameStarted ) )
        {
            return;
        }
        
        // Palette area: x 0 to 222 and y 615 to 768 in mouse space, which counts up from the
        // bottom. Its 60-pixel buttons give commands 1, 2 and 3 on the upper row (y 696 to 756) at
        // x 10 to 70, 80 to 140 and 150 to 210, and commands 4 and 5 on the lower row (y 626 to
        // 686). The lower slot at x 150 to 210 is the Help button, handled further down.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 0 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 222 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y >= 768 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y <= 615 ) )
                        {
                            if( !( UnityEngine.Input.mousePosition.x <= 10 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 70 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 696 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                                        {
                                            CreateDraggable(1);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 80 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 140 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 696 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                                        {
                                            CreateDraggable(2);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 150 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 210 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 696 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                                        {
                                            CreateDraggable(3);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 10 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 70 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 626 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 686 ) )
                                        {
                                            CreateDraggable(4);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 80 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 140 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 626 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 686 ) )
                                        {
                                            CreateDraggable(5);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        int xindex = 0;
        // Clicking a filled grid cell lifts its tile and empties the cell, so dragging moves a
        // command rather than copying it; clicks on empty cells (value 0) do nothing.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 412 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 993 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y >= 768 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y <= 615 ) )
                        {
                            // Same column formula as DropDraggable, with the same row split at y
                            // 691 between the lower cell (+8) and the upper cell.
                            xindex = UnityEngine.Mathf.FloorToInt((((UnityEngine.Input.mousePosition.x - 412) / 72.625f)));
                            if( !( UnityEngine.Input.mousePosition.y <= 614 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.y >= 691 ) )
                                {
                                    if( !( localProgram[xindex + 8 + (currentCommandLine * 8)] == 0 ) )
                                    {
                                        CreateDraggable(localProgram[xindex + 8 + (currentCommandLine * 8)]);
                                        localProgram[xindex + 8 + (currentCommandLine * 8)] = 0;
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.y <= 691 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.y >= 768 ) )
                                {
                                    if( !( localProgram[xindex + (currentCommandLine * 8)] == 0 ) )
                                    {
                                        CreateDraggable(localProgram[xindex + (currentCommandLine * 8)]);
                                        localProgram[xindex + (currentCommandLine * 8)] = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        // While dragging, the tile follows the cursor 30 pixels left of and below it, in viewport
        // units. Its z of 0.2 is above the grid cells' 0.1, so the tile draws over them.
        if( ( dragState == 1 ) && ( dragObj ) )
        {
            dragObj.transform.position = new UnityEngine.Vector3( ((UnityEngine.Input.mousePosition.x - 30) / 1024), ((UnityEngine.Input.mousePosition.y - 30) / 768), 0.2f );
        }
        
        if( ( dragState == 1 ) && ( UnityEngine.Input.GetMouseButtonUp(0) ) && ( dragObj ) )
        {
            // Marks the release as being resolved. Both outcomes below return dragState to 0:
            // DropDraggable does it, and so does the erase branch.
            dragState = 2;
            bool dropped = false;
            if( !( UnityEngine.Input.mousePosition.x <= 412 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 993 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 615 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 768 ) )
                        {
                            DropDraggable();
                            dropped = true;
                        }
                    }
                }
            }
            
            // A release outside the grid plays the erase sound and destroys the tile. Because a
            // tile lifted from the grid has already been cleared from its cell, dragging it off
            // the grid deletes that command.
            if( !dropped )
            {
                if( Globals.sound )
                {
                    audio.PlayOneShot(eraseSound);
                }
                
                UnityEngine.Object.Destroy(dragObj);
                dragState = 0;
            }
        }
        
        // Help button, the lower-right palette slot; OnGUI then shows the help screen.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 150 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 210 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 626 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 686 ) )
                        {
                            helpState = 1;
                        }
                    }
                }
            }
        }
        
        // Play button, which works only while Globals.RunState is false. It rebuilds the local
        // player's program from the nonzero cells in list order, so gaps are dropped: [1, 0, 4, 0,
        // ...] becomes [1, 4]. Then it starts the run through MainGame.Play.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 224 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 281 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 699 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                        {
                            if( !( Globals.RunState ) )
                            {
                                if( Globals.sound )
                                {
                                    audio.PlayOneShot(clickSound);
                                }
                                
                                Globals.localPlayer.GetProgram().Command.Clear();
                                for( i = 0; i < localProgram.Count; i++ )
                                {
                                    if( localProgram[i] > 0 )
                                    {
                                        Globals.localPlayer.GetProgram().Command.Add(localProgram[i]);
                                    }
                                }
                                
                                MainGame.Play();
                            }
                        }
                    }
                }
            }
        }
        
        // Stop button; it calls MainGame.Stop even while nothing is running.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 292 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 349 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 699 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                        {
                            if( Globals.sound )
                            {
                                audio.PlayOneShot(clickSound);
                            }
                            
                            MainGame.Stop();
                        }
                    }
                }
            }
        }
        
        // Reset button: it replaces the list with 16 zeros, dropping any extra rows, and scrolls
        // back to the top row so the visible window stays inside the list.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 360 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 417 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 699 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                        {
                            if( Globals.sound )
                            {
                                audio.PlayOneShot(clickSound);
                            }
                            
                            localProgram.Clear();
                            currentCommandLine = 0;
                            currentCommand = 0;
                            for( i = 0; i < 16; i++ )
                            {
                                localProgram.Add(0);
                            }
                        }
                    }
                }
            }
        }
        
        // Chat button, which toggles the static showChat flag.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 224 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 281 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 627 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 685 ) )
                        {
                            if( Globals.sound )
                            {
                                audio.PlayOneShot(clickSound);
                            }
                            
                            showChat = !showChat;
                        }
                    }
                }
            }
        }
        
        // Settings button. With guiState at 1, Update returns early every frame until the window's
        // Back button sets it to 0.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 292 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 349 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 627 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 685 ) )
                        {
                            if( Globals.sound )
                            {
                                audio.PlayOneShot(clickSound);
                            }
                            
                            guiState = 1;
                        }
                    }
                }
            }
        }
        
        // Back button: it sends Shutdown to the components on this GameObject.
        if( ( dragState == 0 ) && ( UnityEngine.Input.GetMouseButtonDown(0) ) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 360 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 417 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y <= 627 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y >= 685 ) )
                        {
                            if( Globals.sound )
                            {
                                audio.PlayOneShot(clickSound);
                            }
                            
                            SendMessage("Shutdown");
                        }
                    }
                }
            }
        }
        
        // Spins the object named TargetBox about its up axis at 20 degrees per second. It runs
        // only when the early returns above did not fire.
        UnityEngine.GameObject.Find("TargetBox").transform.Rotate(((UnityEngine.Vector3.up * UnityEngine.Time.deltaTime) * 20f));
        // Shadow preview: while the option is on and nothing is being dragged, hovering over a
        // movement or turn button (1, 2, 4 or 5) runs ShowShadow for that command. Action is not
        // previewed, and the hover area stops at x 152.
        if( ( shadow ) && ( dragState == 0) )
        {
            if( !( UnityEngine.Input.mousePosition.x <= 0 ) )
            {
                if( !( UnityEngine.Input.mousePosition.x >= 152 ) )
                {
                    if( !( UnityEngine.Input.mousePosition.y >= 768 ) )
                    {
                        if( !( UnityEngine.Input.mousePosition.y <= 615 ) )
                        {
                            if( !( UnityEngine.Input.mousePosition.x <= 10 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 70 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 696 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                                        {
                                            ShowShadow(1);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 80 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 140 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 696 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 756 ) )
                                        {
                                            ShowShadow(2);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 10 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 70 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 626 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 686 ) )
                                        {
                                            ShowShadow(4);
                                        }
                                    }
                                }
                            }
                            
                            if( !( UnityEngine.Input.mousePosition.x <= 80 ) )
                            {
                                if( !( UnityEngine.Input.mousePosition.x >= 140 ) )
                                {
                                    if( !( UnityEngine.Input.mousePosition.y <= 626 ) )
                                    {
                                        if( !( UnityEngine.Input.mousePosition.y >= 686 ) )
                                        {
                                            ShowShadow(5);
                                        }
                                    }
                                }
                            }
                            
                            // Returning here skips the SetActive(false) below, so the ghost stays
                            // visible; on any other frame that reaches the end of Update it is
                            // hidden.
                            return;
                        }
                    }
                }
            }
        }
        
        shadowPlayer.SetActive(false);
    }
    
    /// <summary>
    /// Previews the program plus one more command on the ghost object. It copies the Player's pose,
    /// appends command to localProgram, replays the whole list, then removes the appended entry.
    /// Commands 0, 3 and 6 have no effect on the ghost, so the appended command acts right after
    /// the last movement or turn. Example: with [1, 5, 0, ...] and hover 1, the ghost steps
    /// forward, turns right, then steps forward in the new facing.
    /// </summary>
    public virtual void ShowShadow( int command )
    {
        UnityEngine.Vector3 moveval = new UnityEngine.Vector3();
        // Bitmask of the layers the raycasts test; colliders on other layers do not block the
        // ghost.
        int layerMask = 1024;
        UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
        shadowPlayer.transform.position = UnityEngine.GameObject.Find("Player").transform.position;
        shadowPlayer.transform.rotation = UnityEngine.GameObject.Find("Player").transform.rotation;
        localProgram.Add(command);
        for( i = 0; i < localProgram.Count; i++ )
        {
            int step = localProgram[i];
            if( step == 1 )
            {
                moveval = shadowPlayer.transform.TransformDirection(UnityEngine.Vector3.forward);
                UnityEngine.Physics.Raycast(shadowPlayer.transform.localPosition, moveval, out hit, 1f, layerMask);
                // On a miss the out hit is left empty, so collider is null and the ghost moves one
                // unit; a collider within 1 unit on the masked layers leaves it in place.
                if( hit.collider == null )
                {
                    shadowPlayer.transform.position = (shadowPlayer.transform.position + (moveval * 1));
                }
            }
            else
            {
                if( step == 2 )
                {
                    moveval = shadowPlayer.transform.TransformDirection(UnityEngine.Vector3.back);
                    UnityEngine.Physics.Raycast(shadowPlayer.transform.localPosition, moveval, out hit, 1f, layerMask);
                    if( hit.collider == null )
                    {
                        shadowPlayer.transform.position = (shadowPlayer.transform.position + (moveval * 1));
                    }
                }
                else
                {
                    if( step == 4 )
                    {
                        // Turns are applied to the ghost's rotation, so the TransformDirection
                        // calls in later steps move it along its new facing.
                        shadowPlayer.transform.Rotate(UnityEngine.Vector3.up * -90);
                    }
                    else
                    {
                        if( step == 5 )
                        {
                            shadowPlayer.transform.Rotate(UnityEngine.Vector3.up * 90);
                        }
                    }
                }
            }
        }
        
        shadowPlayer.SetActive(true);
        // Removes the preview command, leaving localProgram as it was before the call.
        localProgram.RemoveAt(localProgram.Count - 1);
    }
    
    /// <summary>
    /// Settings window body. GUI.Toggle returns the new state each frame, and that value is written
    /// back to shadow and Globals.sound; Back returns the panel to guiState 0.
    /// </summary>
    public virtual void SettingsWindow( int windowID )
    {
        UnityEngine.GUI.Label(new UnityEngine.Rect(20, 20, 100, 40), Globals.Message["Settings"].ToString());
        shadow = UnityEngine.GUI.Toggle(new UnityEngine.Rect(20, 60, 200, 40), shadow, Globals.Message["Shadow"].ToString());
        Globals.sound = UnityEngine.GUI.Toggle(new UnityEngine.Rect(20, 100, 200, 40), Globals.sound, Globals.Message["Sound"].ToString());
        if( UnityEngine.GUI.Button(new UnityEngine.Rect(50, 140, 100, 40), Globals.Message["Back"].ToString()) )
        {
            guiState = 0;
        }
    }
    
    /// <summary>
    /// Shows the message for whichever end state MainGame.gameState holds. Its Back button resets
    /// guiState and sends Shutdown.
    /// </summary>
    public virtual void EndGameWindow( int windowID )
    {
        if( MainGame.gameState == GameState.GameWinned )
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(20, 20, 200, 60), Globals.Message["GameWinned"].ToString());
        }
        
        if( MainGame.gameState == GameState.GameLost )
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(20, 20, 200, 60), Globals.Message["GameLost"].ToString());
        }
        
        if( MainGame.gameState == GameState.InvalidPlayerName )
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(20, 20, 200, 60), Globals.Message["PlayerNameExists"].ToString());
        }
        
        if( MainGame.gameState == GameState.ConnectionRefused )
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(20, 20, 200, 60), Globals.Message["OnFailedToConnect"].ToString());
        }
        
        if( MainGame.gameState == GameState.ConnectionLost )
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(20, 20, 200, 60), Globals.Message["ServerLost"].ToString());
        }
        
        if( UnityEngine.GUI.Button(new UnityEngine.Rect(65, 100, 100, 40), Globals.Message["Back"].ToString()) )
        {
            guiState = 0;
            SendMessage("Shutdown");
        }
    }
    
    /// <summary>
    /// Draws the full panel while helpState is 0, otherwise only the help image and its Back
    /// button.
    /// </summary>
    public virtual void OnGUI()
    {
        if( helpState == 0 )
        {
            UnityEngine.GUI.skin = uLogoSkin;
            // These invisible labels exist to carry tooltip texts. IMGUI fills GUI.tooltip with
            // the text of the label under the cursor, which the label further down prints. They
            // are skipped while a tile is dragged, so no tooltip appears then.
            if( dragState == 0 )
            {
                UnityEngine.GUI.Label(new UnityEngine.Rect(10, 10, 62, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Forward"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(80, 10, 62, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Backward"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(150, 10, 62, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Action"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(10, 81, 62, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["TurnLeft"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(80, 81, 62, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["TurnRight"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(150, 81, 62, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Help"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(223, 10, 60, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Play"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(293, 10, 60, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Stop"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(363, 10, 60, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Reset"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(223, 81, 60, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Chat"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(293, 81, 60, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Settings"].ToString()));
                UnityEngine.GUI.Label(new UnityEngine.Rect(363, 81, 60, 62), new UnityEngine.GUIContent(blankCommand, Globals.Message["Back"].ToString()));
                // Hover test in mouse space, which counts up from the bottom: a label at GUI y 10
                // with height 62 covers mouse y 768 - 72 = 696 to 758. The background box is drawn
                // only when the cursor is over one of the twelve buttons.
                if( ( UnityEngine.Input.mousePosition.x > 10  &&  UnityEngine.Input.mousePosition.y > 696  &&  UnityEngine.Input.mousePosition.x < 72  &&  UnityEngine.Input.mousePosition.y < 758 ) || ( UnityEngine.Input.mousePosition.x > 80  &&  UnityEngine.Input.mousePosition.y > 696  &&  UnityEngine.Input.mousePosition.x < 142  &&  UnityEngine.Input.mousePosition.y < 758 ) || ( UnityEngine.Input.mousePosition.x > 150  &&  UnityEngine.Input.mousePosition.y > 696  &&  UnityEngine.Input.mousePosition.x < 212  &&  UnityEngine.Input.mousePosition.y < 758 ) || ( UnityEngine.Input.mousePosition.x > 10  &&  UnityEngine.Input.mousePosition.y > 625  &&  UnityEngine.Input.mousePosition.x < 72  &&  UnityEngine.Input.mousePosition.y < 687 ) || ( UnityEngine.Input.mousePosition.x > 80  &&  UnityEngine.Input.mousePosition.y > 625  &&  UnityEngine.Input.mousePosition.x < 142  &&  UnityEngine.Input.mousePosition.y < 687 ) || ( UnityEngine.Input.mousePosition.x > 150  &&  UnityEngine.Input.mousePosition.y > 625  &&  UnityEngine.Input.mousePosition.x < 212  &&  UnityEngine.Input.mousePosition.y < 687 ) || ( UnityEngine.Input.mousePosition.x > 222  &&  UnityEngine.Input.mousePosition.y > 696  &&  UnityEngine.Input.mousePosition.x < 283  &&  UnityEngine.Input.mousePosition.y < 758 ) || ( UnityEngine.Input.mousePosition.x > 292  &&  UnityEngine.Input.mousePosition.y > 696  &&  UnityEngine.Input.mousePosition.x < 352  &&  UnityEngine.Input.mousePosition.y < 758 ) || ( UnityEngine.Input.mousePosition.x > 362  &&  UnityEngine.Input.mousePosition.y > 696  &&  UnityEngine.Input.mousePosition.x < 422  &&  UnityEngine.Input.mousePosition.y < 758 ) || ( UnityEngine.Input.mousePosition.x > 222  &&  UnityEngine.Input.mousePosition.y > 625  &&  UnityEngine.Input.mousePosition.x < 283  &&  UnityEngine.Input.mousePosition.y < 687 ) || ( UnityEngine.Input.mousePosition.x > 292  &&  UnityEngine.Input.mousePosition.y > 625  &&  UnityEngine.Input.mousePosition.x < 352  &&  UnityEngine.Input.mousePosition.y < 687 ) || ( UnityEngine.Input.mousePosition.x > 362  &&  UnityEngine.Input.mousePosition.y > 625  &&  UnityEngine.Input.mousePosition.x < 422  &&  UnityEngine.Input.mousePosition.y < 687 ) )
                {
                    // Screen.height - mouse y converts back to GUI space, which counts down from
                    // the top, so the box sits 20 pixels below the cursor.
                    UnityEngine.GUI.Box(new UnityEngine.Rect(UnityEngine.Input.mousePosition.x - 30, (UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y) + 20, 140, 50), string.Empty);
                }
                
                UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Input.mousePosition.x - 10, (UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y) + 25, 105, 50), UnityEngine.GUI.tooltip);
            }
            
            // Scrolls up one row, stopping at row 0.
            if( UnityEngine.GUI.Button(new UnityEngine.Rect(994, 0, 30, 76), arrowUp) )
            {
                currentCommandLine--;
                if( currentCommandLine < 0 )
                {
                    currentCommandLine = 0;
                }
            }
            
            if( UnityEngine.GUI.Button(new UnityEngine.Rect(994, 77, 30, 76), arrowDown) )
            {
                currentCommandLine++;
                if( currentCommandLine * 8 + 16 > localProgram.Count )
                {
                    for( i = 0; i < 8; i++ )
                    {
                        localProgram.Add(0);
                    }
                }
            }
            
            // Every frame, all sixteen cell textures are reset from the visible part of
            // localProgram, so the grid always mirrors the list after drops, resets and scrolling.
            // A value outside 0 to 6 leaves that cell's texture unchanged.
            for( i = 0; i < 16; i++ )
            {
                var cmd = localProgram[currentCommandLine * 8 + i];
                
                if (cmd == 0)
                {
                    (UnityEngine.GameObject.Find("GridElement"+i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/emptyCommand") as UnityEngine.Texture);
                }
                else if(cmd == 1)
                {
                    (UnityEngine.GameObject.Find("GridElement"+i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programMoveFront") as UnityEngine.Texture);
                }
                else if(cmd == 2)
                {
                    (UnityEngine.GameObject.Find("GridElement"+i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programMoveBack") as UnityEngine.Texture);
                }
                else if(cmd == 3)
                {
                    (UnityEngine.GameObject.Find("GridElement"+i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programAction") as UnityEngine.Texture);
                }
                else if(cmd == 4)
                {
                    (UnityEngine.GameObject.Find("GridElement"+i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programRotateLeft") as UnityEngine.Texture);
                }
                else if(cmd == 5)
                {
                    (UnityEngine.GameObject.Find("GridElement"+i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programRotateRight") as UnityEngine.Texture);
                }
                else if (cmd == 6) 
                {
                     (UnityEngine.GameObject.Find("GridElement" + i).GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture).texture = (UnityEngine.Resources.Load("Textures/Commands/programMagic") as UnityEngine.Texture);
                }   
            }
            
            if( guiState == 1 )
            {
                // Window id 1; the Back button in SettingsWindow closes it by setting guiState to
                // 0.
                settingsRect = UnityEngine.GUI.Window(1, settingsRect, this.SettingsWindow, string.Empty);
            }
            
            // While the game is in an end state, guiState is forced to 2 every frame, which keeps
            // Update idle, and the end-game window (id 2) is drawn.
            if( ( MainGame.gameState == GameState.GameWinned ) || ( MainGame.gameState == GameState.GameLost ) || ( MainGame.gameState == GameState.InvalidPlayerName ) || ( MainGame.gameState == GameState.ConnectionRefused ) || ( MainGame.gameState == GameState.ConnectionLost ) )
            {
                guiState = 2;
                endGameRect = UnityEngine.GUI.Window(2, endGameRect, this.EndGameWindow, string.Empty);
            }
        }
        else
        {
            // The help image covers the whole 1024x768 screen.
            UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, 1024, 768), inGameHelp);
            if( UnityEngine.GUI.Button(new UnityEngine.Rect(917, 710, 100, 40), Globals.Message["Back"].ToString()) )
            {
                helpState = 0;
            }
        }
    }
    
    /// <summary>
    /// The field constructor creates the empty list that Start fills, and places both windows at x
    /// 412, y 170 before Start runs.
    /// </summary>
    public MainGameGUI()
    {
        settingsRect = new UnityEngine.Rect(412, 170, 200, 200);
        localProgram = new System.Collections.Generic.List<int>();
        endGameRect = new UnityEngine.Rect(412, 170, 250, 150);
    }
    
}
