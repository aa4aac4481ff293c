/*
 * Runs a drag-and-drop picture puzzle over a main image. On its first frame it subscribes to
 * messenger events. "StartPuzzleGame" slides the side buttons aside, moves and scales the main
 * image into a background slot, and builds a background from a render of that image.
 * "PuzzleCreated" cuts pieces from that render using the coordinate file for the chosen
 * complexity, scatters them and unlocks dragging; each "DraggedObjReleased" snaps a piece home or
 * sends it back, and once the fixed count reaches the piece count an ad is requested. Radio
 * buttons pick a complexity and rebuild the round through HideCharacter, while the special button
 * or a finished puzzle sets bReturnBack so that, after "endAd", HideCharacter runs ReturnBack to
 * restore image, camera and buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EngineObjects;
using Holoville.HOTween;
using UnityEngine;
using Debug = UnityEngine.Debug;
using eu = EngineObjects.EngineUtils;
using go = UnityEngine.GameObject;


public class ButtonReactions_Puzzle:MonoBehaviour {
    
    /// <summary>
    /// Set once the listeners are registered, so the setup in Update runs on the first frame only.
    /// </summary>
    private bool bListenerAdded;
    /// <summary>
    /// Piece count read from the coordinate file by CreatePuzzleSheets; PositionCheck ends the
    /// round when FixedPuzzlesCntr reaches it.
    /// </summary>
    private int NumOfPuzzles = -1;
    private bool bGameStarted;
    /// <summary>
    /// Snap radius in world units, measured on x and y only, between a released piece and its
    /// GeneralGameObject.FinalPos.
    /// </summary>
    public float MinDistToFinalPos = 80;
    /// <summary>
    /// Zero-based complexity: ReactionsProcessor stores the radio button's last name segment minus
    /// one, and MoveButtons highlights the button whose second segment equals Complexity + 1.
    /// </summary>
    private int Complexity = 1;
    private GameObject OrigImage;
    /// <summary>
    /// Camera far clip plane and position captured in InitializeScene; HideCharacter restores both,
    /// which undoes the 150 that CreatePuzzleSheets adds to the far plane on each round.
    /// </summary>
    private float OrigCameraDepth;
    private Vector3 OrigCamPos;
    private ButtonGroupType BtnGrpType;

    private Vector3 OrigPos;
    private Vector3 NewPos;
    /// <summary>
    /// World position of the main image before it is moved into the puzzle slot; ReturnBack moves
    /// it back here and CreatePuzzleSheets places the background relative to it.
    /// </summary>
    private Vector3 SavedOrigImagePos;
    /// <summary>
    /// Vertical offset that centres the background inside the scaled image render, set by
    /// CreatePuzzle and added to every piece's cut rectangle.
    /// </summary>
    private Vector2 BckgShift = new Vector2();
    private AudioClip aClip;
    private SoundObject.SoundInfo SndInfo;
    private GameObject Background;
    private List<ButtonObj> PuzzlePieces;
    private float MovingInterval = .5f;

    /// <summary>
    /// Number of drops that snapped to their final position in the current round; ShowCharacter
    /// resets it.
    /// </summary>
    private int FixedPuzzlesCntr;
    private bool bPuzzleStarted;
    private bool bPuzzleCreated;
    private SoundObject.SoundInfo PlayedSoundInfo;

    void Update()
    {
        // OrigImage and the z stack are taken here rather than at load, on the first frame the
        // component updates.
        if (!bListenerAdded)
        {
            OrigImage = PuzzleStarter.MainImageObj;
            
            // Builds the z stack around the main image's depth; CreatePuzzleSheets uses Heap_zStep
            // from it to layer the pieces.
            zStackManager.Set_zStack(EngineScript.zStackLength, EngineScript.HeapCapacity, OrigImage.transform.position.z);

            ButtonsGroup.LockAllGroups();
            Messenger.AddListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
            Messenger.AddListener("StartPuzzleGame", InitializeScene);
            Messenger.AddListener("PuzzleCreated", Begin);
            Messenger.AddListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
            Messenger.AddListener<bool>("endAd",startHideCharacter);
            bListenerAdded = true;
            Background = null;
        }
    }

    private void InitializeScene()
    {
        // Captured before CreatePuzzleSheets raises the far clip plane, so HideCharacter can
        // restore the pre-puzzle values.
        OrigCameraDepth = Camera.main.farClipPlane;
        OrigCamPos = Camera.main.transform.position;
        ButtonsGroup.LockAllGroups();
        // Groups stay locked while MoveButtons and the later puzzle build run; SpreadPuzzles
        // unlocks them.
        StartCoroutine(MoveButtons());
    }

    private void SetButtonsTextures()
    {
        // Each Common button loads two textures from Resources by its object name, plain and with
        // "_active", and starts in the inactive one.
        foreach (ButtonObjParams bo in ButtonsGroup.GroupsList[ButtonGroupType.Common].ButtonsInGroup)
        {
            bo.Texture_InactiveState =
                Resources.Load<Texture>("PuzzleData/Textures/Buttons/" + bo.gObj.name);
            bo.Texture_ActiveState =  
                Resources.Load<Texture>("PuzzleData/Textures/Buttons/" + bo.gObj.name + "_active");
            bo.gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = bo.Texture_InactiveState;
        }
    }

    /// <summary>
    /// Used both to enter the puzzle (bToScene true) and, from ReturnBack, to leave it (false). On
    /// entry it waits 0.15 s, loads the button textures, then waits again before moving anything.
    /// The second half, which places the image and builds the puzzle, runs only while bReturnBack
    /// is false, so the return path only slides the buttons.
    /// </summary>
    private IEnumerator MoveButtons(bool bToScene=true, float MovingInterval=0.5f)
    {
        if (bToScene)
        {
            yield return new WaitForSeconds(0.15f);
            SetButtonsTextures();
            yield return new WaitForSeconds(0.15f);
        }

        foreach (ButtonObjParams bo in ButtonsGroup.GroupsList[ButtonGroupType.Common].ButtonsInGroup)
        {
            // Takes the second underscore-separated part of the name; for example, with Complexity
            // 1 the button named with "2" as its second part is shown active.
            if (bo.gObj.name.Split("_".ToCharArray())[1] == ((Complexity+1).ToString()))
            {
                bo.gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = bo.Texture_ActiveState;
            }
        }

        GameObject btnBack = GameObject.Find("btnBack");
        GameObject levelSelector = GameObject.Find("level_selector");

        // Entering uses the left edge of the main camera's screen rect; leaving uses 200 units
        // left of the puzzle camera's left edge.
        var ButtonsX = CamerasManager.main.ScreenRectInUnits.xMin;
        if (!bToScene)
        {
            ButtonsX = PuzzleStarter.puzzleCam.ScreenRect.xMin - 200f;
        }
        Vector3 NewPos = levelSelector.transform.position;
        NewPos.x = ButtonsX;
        MovingObj.CreateMovingObject(levelSelector, NewPos, false, true, MovingInterval);

        NewPos = btnBack.transform.position;
        NewPos.x = ButtonsX;
        MovingObj.CreateMovingObject(btnBack, NewPos, false, true, MovingInterval);

        // Waits for the buttons' slide to finish before the image and camera start moving.
        yield return new WaitForSeconds(MovingInterval + 0.2f);

        if (!bReturnBack)
        {
            // Saved before the image is moved so ReturnBack and CreatePuzzleSheets can use the
            // pre-puzzle position.
            SavedOrigImagePos = OrigImage.transform.position;
            // The background slot for the current complexity, read from the coordinate file and
            // offset by the image position.
            Vector3 BackgroundFinalCoords = GetBackgroundPosition(OrigImage, Complexity.ToString());
            
            OrigImage = PuzzleStarter.MainImageObj;
            
            // Scale that makes the image as tall as the knife background texture.
            float Scale = GetBackgroundScale("PuzzleData/BackgroundKnife", OrigImage);

            ButtonsX = PuzzleStarter.puzzleCam.ScreenRect.xMin;
            Renderer btnBackRenderer = btnBack.GetComponent<Renderer>();
            NewPos = btnBack.transform.position;
            NewPos.x = ButtonsX;
            // dist is how far btnBack rises to the top edge; levelSelector is raised by the same
            // amount so the two keep their vertical spacing.
            float dist = PuzzleStarter.puzzleCam.ScreenRect.yMax - NewPos.y;
            NewPos.y = PuzzleStarter.puzzleCam.ScreenRect.yMax;
            HOTween.To(btnBack.transform, MovingInterval, new TweenParms().Prop("position", NewPos));

            NewPos = levelSelector.transform.position;
            NewPos.x = ButtonsX;
            NewPos.y += dist;
            HOTween.To(levelSelector.transform, MovingInterval, new TweenParms().Prop("position", NewPos));

            // The main camera zooms to the puzzle camera's half height over the same interval as
            // the image moves.
            HOTween.To(Camera.main, MovingInterval,
                new TweenParms().Prop("orthographicSize", PuzzleStarter.puzzleCam.HalfHeight));
            
            MovingObj.CreateMovingObject(OrigImage, BackgroundFinalCoords, false, true, MovingInterval);
            ScalingObj scaleObj = new ScalingObj(OrigImage, new Vector3(Scale, Scale, 1), true, MovingInterval);
        }

        // CreatePuzzle reads the image's renderer bounds, so it waits until the move and scale
        // have finished.
        yield return new WaitForSeconds(MovingInterval + 0.2f);

        if (!bReturnBack)
        {
            StartCoroutine(CreatePuzzle(OrigImage));
        }
    }

    private void Begin()
    {
        // Called on "PuzzleCreated" and from HideCharacter to start a new round with the current
        // Complexity.
        StartCoroutine(ShowCharacter());
    }

    private void OnDestroy()
    {
        // Teardown frees the cut textures, the background render textures and the scripts parent,
        // then removes each listener whose event key is still in the messenger table.
        ButtonObj.ClearLists();
        bPuzzleStarted = false;
        CutPartOfImage.ReleaseRenderTextures();
        if(Background != null)
        {
            // The background's texture is treated as a RenderTexture produced by
            // CutPartOfImage.MakePuzzleImage and released explicitly.
            RenderTexture renTex = (RenderTexture) Background.GetComponent<Renderer>().sharedMaterial.mainTexture;
            if (renTex != null)
            {
                renTex.Release();
                renTex = null;
            }
        }

        if (BackgroundClone != null)
        {
            RenderTexture renTex = (RenderTexture) BackgroundClone;
            if (renTex != null)
            {
                renTex.Release();
                renTex = null;
            }
        }

        Destroy(Background);
        Destroy(EngineScript.ScriptsParent);

        if (Messenger.eventTable.ContainsKey("PuzzleCreated"))
        {
            Messenger.RemoveListener("PuzzleCreated", Begin);
        }

        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
        {
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        }

        if (Messenger.eventTable.ContainsKey("DraggedObjReleased"))
        {
            Messenger.RemoveListener<ButtonObjParams>("DraggedObjReleased", CheckPosition);
        }

        if (Messenger.eventTable.ContainsKey("StartPuzzleGame"))
        {
            Messenger.RemoveListener("StartPuzzleGame", InitializeScene);
        }


    if (Messenger.eventTable.ContainsKey("endAd"))
    {
        Messenger.RemoveListener<bool>("endAd", startHideCharacter);
    }

    
    }

    /// <summary>
    /// Handler for "DraggedObjReleased"; drops are ignored while all groups are locked, for example
    /// during a running snap or scatter.
    /// </summary>
    private void CheckPosition(ButtonObjParams btnObj)
    {
        if (ButtonsGroup.bAllLocked)
            return;

        if (btnObj == null)
            return;

        GameObject gObj = btnObj.gObj;

        if (gObj == null)
            return;

        StartCoroutine(PositionCheck(btnObj));
    }

    /// <summary>
    /// Locks all groups while the piece moves. If its x,y distance to FinalPos is within
    /// MinDistToFinalPos, it snaps there in half the interval (0.15 s) and counts as fixed;
    /// otherwise it returns to OrigPos in 0.3 s, with a slide sound only when that trip is longer
    /// than 80 units. For example, a drop 50 units from home with the default 80 snaps.
    /// </summary>
    private IEnumerator PositionCheck(ButtonObjParams btnObj)
    {
        GameObject gObj = btnObj.gObj;
        GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[gObj];
        Vector3 diff = gObj.transform.position - GGO.FinalPos;
        float MovingInterval=.3f;
        ButtonsGroup.LockAllGroups();
        AudioClip aClip = null;
        bool bPlayFixedPlaceSound = false;
        float MovInt = MovingInterval;
        if (MinDistToFinalPos >= new Vector2(diff.x, diff.y).magnitude)
        {
            MovInt = MovingInterval/2;
            MovingObj.CreateMovingObject(gObj, GGO.FinalPos, false, true, MovInt, true);
            bPlayFixedPlaceSound = true;
            aClip = SoundObject.PlaySound("Service/PlaceFixed");
            FixedPuzzlesCntr++;
        }
        else
        {
            Vector2 diffDirV2 = GGO.OrigPos - gObj.transform.position;
            float dist = diffDirV2.magnitude;
            MovingObj.CreateMovingObject(gObj, GGO.OrigPos, false, true, MovingInterval);
            if (dist > 80)
            {
                aClip = SoundObject.PlaySound("Service/Slide");
            }
        }

        // Unlocks once the move has had time to finish, so another piece can be dragged.
        yield return new WaitForSeconds(MovInt + .05f);
        ButtonsGroup.UnlockAllGroups();
        if (bPlayFixedPlaceSound)
        {
            Messenger.Broadcast("ShowEffect", btnObj.gObj, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Small);
        }

        // Round end: after half the finish sound plays, large stars appear on the background;
        // after a further full clip length plus 0.1 s an ad is requested, and bReturnBack makes
        // the "endAd" path leave the puzzle.
        if (FixedPuzzlesCntr >= NumOfPuzzles)
        {
            ButtonsGroup.LockAllGroups();
            float ClipLen = 0;
            aClip = SoundObject.PlaySound("Service/PuzzleFinished");
            if (aClip != null)
            {
                // When the clip fails to load, ClipLen stays 0 and the stars appear at once.
                ClipLen = aClip.length/2;
            }
            yield return new WaitForSeconds(ClipLen);
            Messenger.Broadcast("ShowEffect", Background, EffectsObj.EffectType.Stars, EffectsObj.StarSize.Large);
            
            if (aClip != null)
            {
                yield return new WaitForSeconds(aClip.length + .1f);
            }
            Messenger.Broadcast("ShowAd", true);
            bReturnBack = true;
        }
    }

    private bool bPuzzleGameStarted;
    private GameObject Shadow;

    /// <summary>
    /// Handler for "endAd"; only a true flag hides the pieces, which either rebuilds the round or
    /// returns depending on bReturnBack.
    /// </summary>
    private void startHideCharacter (bool isPuzzle)
    {
        if (isPuzzle)
            StartCoroutine(HideCharacter());
    }

    private void ReactionsProcessor(ButtonObjParams btnObj)
    {
        // Radio buttons choose complexity from the last underscore-separated part of their name;
        // for example, a button ending in "3" gives Complexity 2. If TryParse fails, Complexity
        // becomes 0 and then -1.
        if (btnObj.BtnType == ButtonType.RadioButton)
        {
            ButtonsGroup.LockAllGroups();
            string[] nameArr = btnObj.gObj.name.Split("_".ToCharArray());
            string cx = nameArr[nameArr.Length - 1];
            int.TryParse(cx, out Complexity);
            Complexity--;

            // The first choice only broadcasts "PuzzleCreated"; later choices hide the current
            // pieces, and HideCharacter then calls Begin to build the new complexity.
            if (bGameStarted == false)
            {
                bGameStarted = true;
                Messenger.Broadcast("PuzzleCreated");
            }
            else
            {
                StartCoroutine(HideCharacter());
            }

            

            MgAudioHelper.Click();
        }
        else if (btnObj.ButtonGroupType == ButtonGroupType.Special)
        {
            // The special group button requests an ad and flags the return, so the "endAd" handler
            // leads to ReturnBack.
            Messenger.Broadcast("ShowAd", true);
            btnObj.gObj.transform.localScale = new Vector3(1.03f, 1.03f, 1);
            ButtonsGroup.LockAllGroups();
            bReturnBack = true;

            MgAudioHelper.Click();
        }
        else if (btnObj.ButtonGroupType == ButtonGroupType.Draggable)
        {
            // Draggable pieces only play a pick-up sound here; the drop is handled by
            // CheckPosition.
            SoundObject.PlaySound("Service/PartTaken");
        }
        
    }

    /// <summary>
    /// When true, HideCharacter returns to the main scene instead of starting a new round, and
    /// MoveButtons skips building the puzzle.
    /// </summary>
    private bool bReturnBack;


    /// <summary>
    /// Clears spawned effects, fades any recorded sound over MuteLength seconds, then reverses the
    /// entry: buttons slide back, the background fades out while the image fades in, the image
    /// returns to SavedOrigImagePos at unit scale and the camera returns to its cached orthographic
    /// size. "PuzzleGameFinished" is broadcast after the animations have had time to end.
    /// </summary>
    private IEnumerator ReturnBack(float MuteLength)
    {
        float time = 0;
        if (EngineScript.Effects != null && EngineScript.Effects.Count > 0)
        {
            foreach (GameObject effect in EngineScript.Effects)
            {
                Destroy(effect);
            }
            EngineScript.Effects.Clear();
        }

        if(PlayedSoundInfo != null && PlayedSoundInfo.source!=null)
        {
            float volume = PlayedSoundInfo.source.volume;
            while (time <= MuteLength)
            {
                time += Time.deltaTime;
                // Each frame subtracts a share of the starting volume that shrinks as time nears
                // MuteLength; the volume is set to 0 after the loop regardless.
                PlayedSoundInfo.source.volume -= volume*(1-time/MuteLength);
                yield return null;
            }
            PlayedSoundInfo.source.volume = 0;
        }

        ButtonsGroup.LockAllGroups();
        float MovingInterval=.5f;
        StartCoroutine(MoveButtons(false, MovingInterval));
        AlphaObj.CreateAlphaObj(Background, 0, false, MovingInterval/2);
        AlphaObj.CreateAlphaObj(OrigImage, 1, false, MovingInterval);
        MovingObj.CreateMovingObject(OrigImage, SavedOrigImagePos, false, false, MovingInterval);
        ScalingObj.CreateScalingObj(OrigImage, Vector3.one, false, MovingInterval);

        HOTween.To(Camera.main, MovingInterval, new TweenParms().Prop("orthographicSize", CamerasManager.main.CachedOrthoSize));

        yield return new WaitForSeconds(MovingInterval + .1f);

        // Forces the image's shared material back to full opacity after the fade.
        Color OrigImgColor = OrigImage.GetComponent<Renderer>().sharedMaterial.color;
        if (OrigImgColor.a < 1)
        {
            OrigImgColor.a = 1;
        }
        OrigImage.GetComponent<Renderer>().sharedMaterial.color = OrigImgColor;

        Messenger.Broadcast("PuzzleGameFinished");
    }

    /// <summary>
    /// Builds the pieces for the current Complexity from BackgroundClone, then scatters them. On
    /// later rounds the new pieces fade in from 0 over 0.3 s; on the first round the main image
    /// fades out while the background and shadow fade in instead.
    /// </summary>
    private IEnumerator ShowCharacter()
    {
        float time = 0;
        FixedPuzzlesCntr = 0;
        // Resets the fixed count before the sheets are built, so a previous round's snaps do not
        // count toward this one.
        GameObject[] pzls = CreatePuzzleSheets(BackgroundClone, OrigImage, Complexity.ToString());

        if (bPuzzleGameStarted)
        {
            float FadingInterval = .3f;
            for (int i=0; i < Puzzles.Count; i++)
            {
                PuzzleSheetData pData = Puzzles[i];
                AlphaObj.SetAlpha(pData.gObj, 0);
                AlphaObj.CreateAlphaObj(pData.gObj, 1, false, FadingInterval);
            }
            yield return new WaitForSeconds(FadingInterval + .1f);
        }

        OrigPos = SavedOrigImagePos;

        NewPos = Background.transform.position;
        float z = zStackManager.Min_zHeap + zStackManager.Heap_zStep;

        NewPos.z = z;

        // The shadow is detached from the background while the fades run and parented back to it
        // after MovingInterval + 0.25 s.
        Shadow.transform.parent = null;

        if (!bPuzzleGameStarted)
        {
            AlphaObj.CreateAlphaObj(OrigImage, 0, false, MovingInterval);

            AlphaObj.CreateAlphaObj(Background, 1, false, MovingInterval);
            // The shadow fades to partial opacity, 105 out of 255, not to full.
            AlphaObj.CreateAlphaObj(Shadow, 105f / 255, false, MovingInterval);
            bPuzzleGameStarted = true;
        }


        StartCoroutine(SpreadPuzzles());


        yield return new WaitForSeconds(MovingInterval + .25f);

        Shadow.transform.parent = Background.transform;
    }

    /// <summary>
    /// Fades every piece out over 0.5 s, then releases the cut render textures and destroys the
    /// piece objects. It restores the camera saved in InitializeScene and either returns to the
    /// main scene or starts the next round.
    /// </summary>
    private IEnumerator HideCharacter()
    {
        float FadingInterval = .5f;
        ButtonsGroup.LockAllGroups();

        if(Puzzles != null)
        {
            for (int i = 0; i < Puzzles.Count; i++)
            {
                PuzzleSheetData pData = Puzzles[i];
                // bReturnBack is passed through to AlphaObj for these fades.
                AlphaObj.CreateAlphaObj(pData.gObj, 0, bReturnBack, FadingInterval);
            }
            yield return new WaitForSeconds(FadingInterval + .1f);

            CutPartOfImage.ReleaseRenderTextures();

            for (int i = 0; i < Puzzles.Count; i++)
            {
                PuzzleSheetData pData = Puzzles[i];
                Destroy(pData.gObj);
            }
        }

        bPuzzleStarted = false;
        bPuzzleCreated = false;

        Camera.main.farClipPlane = OrigCameraDepth;
        Camera.main.transform.position = OrigCamPos;

        

        if (bReturnBack)
        {
            StartCoroutine(ReturnBack(.3f));
            StopCoroutine("ShowCharacter");
        }
        else
        {
            // Before a new round, unused assets are unloaded and a collection is forced after the
            // old pieces and textures were released.
            Resources.UnloadUnusedAssets();
            GC.Collect();
            bPuzzleCreated = true;
            Begin();
        }
        yield break;
    }

    private Texture _bckgKnifeTxtr;
    private float _cameraOrhtoSize;

    /// <summary>
    /// Takes the knife texture from PuzzleStarter, falling back to Resources at the given path and
    /// then the "_copy" path. The result is its pixel height divided by the image's world height;
    /// for example, a 600-high texture over a 300-high image gives 2. The texture is kept in
    /// _bckgKnifeTxtr for CreatePuzzle.
    /// </summary>
    private float GetBackgroundScale(string PathToObjTexture, GameObject OrigImage)
    {
        _bckgKnifeTxtr = PuzzleStarter.BckgKnifeTxtr;

        if (_bckgKnifeTxtr == null)
        {
            _bckgKnifeTxtr = Resources.Load<Texture>(PathToObjTexture);
            if (_bckgKnifeTxtr == null)
            {
                _bckgKnifeTxtr = Resources.Load<Texture>(PathToObjTexture + "_copy");
            }
        }

        float bckgKnifeW = _bckgKnifeTxtr.width;
        float bckgKnifeH = _bckgKnifeTxtr.height;

        return bckgKnifeH/OrigImage.GetComponent<Renderer>().bounds.size.y;
    }
    private Texture BackgroundClone;

    /// <summary>
    /// Creates the background once from the knife texture and renders the image into
    /// BackgroundClone, scaled so its width matches the background. For example, a 800x600
    /// background over a 400x400 image gives NewScale 2, NewHeight 800 and Bottom 100, so the
    /// background area is cut from the vertical middle of the render. A new shadow is attached to
    /// the background on each call, and the first call broadcasts "PuzzleCreated".
    /// </summary>
    private IEnumerator CreatePuzzle(GameObject gObj)
    {
        bool bCloneBackground = false;
        if (Background == null)
        {
            Background = ButtonObj.CreateObjectFromTexture("Background", _bckgKnifeTxtr, "PuzzleData/BackgroundKnife");
            bCloneBackground = true;
        }

        float NewScale, NewHeight, Left, Bottom;
        NewScale = Background.GetComponent<Renderer>().bounds.size.x/gObj.GetComponent<Renderer>().bounds.size.x;

        NewHeight = gObj.GetComponent<Renderer>().bounds.size.y*NewScale;
        Left = 0;
        Bottom = (NewHeight - Background.GetComponent<Renderer>().bounds.size.y)/2;

        BckgShift.x = Left;
        BckgShift.y = Bottom;

        if (bCloneBackground)
        {
            BackgroundClone = CutPartOfImage.CloneBackground(
                (int) (gObj.GetComponent<Renderer>().bounds.size.x*NewScale), (int) NewHeight,
                gObj.GetComponent<Renderer>().sharedMaterial, false);

            Rect Area = new Rect(Left, Bottom, Background.GetComponent<Renderer>().sharedMaterial.mainTexture.width,
                                 Background.GetComponent<Renderer>().sharedMaterial.mainTexture.height);

            CutPartOfImage.MakePuzzleImage(BackgroundClone, Area, Background, .3f,
                                           "PuzzleShader_bcg");
        }


        // The shadow sits at local (0.5, 0, -3) under the background and stays invisible until
        // ShowCharacter fades it in.
        Shadow = ButtonObj.CreateObjectFromTexture("BcgShadow", PuzzleStarter.ShadowTxtr, "PuzzleData/base_back_effect");
        Shadow.transform.parent = Background.transform;
        AlphaObj.SetAlpha(Shadow, 0);
        Vector3 pos = Shadow.transform.localPosition;
        pos.x = 0.5f;
        pos.y = 0;
        pos.z = -3;
        Shadow.transform.localPosition = pos;

        AlphaObj.SetAlpha(Background, 0);

        bPuzzleCreated = true;
        if (bGameStarted == false)
        {
            bGameStarted = true;
            Messenger.Broadcast("PuzzleCreated");
        }
        yield break;
    }

    /// <summary>
    /// Reads the device's coordinate file, finds the "puzzle_&lt;complexity&gt;" header and parses
    /// the x,y,z after the ";" on the next line. It returns that offset added to the image's x and
    /// y with the image's own z, or a zero vector when no header matches.
    /// </summary>
    private Vector3 GetBackgroundPosition(GameObject Original, string Complexity)
    {
        string text = eu.LoadText("PuzzleData/PuzzlesCoords_" + DeviceObj.DeviceScreen, eu.LoadingMethod.FromResources, ".txt");
        string[] lines = text.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        Vector3 PuzzleCoords = new Vector3();
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].ToLower().StartsWith("puzzle"))
            {
                string[] record = lines[i].Split("_".ToCharArray());         
                if (record[1].Trim(" \r".ToCharArray()) == Complexity)
                {
                    // Resetting Puzzles here discards any pieces listed from an earlier round.
                    Puzzles = new List<PuzzleSheetData>();
                    i++;
                    record = lines[i].Trim(" \r".ToCharArray()).Split(";".ToCharArray());
                    record = record[1].Split(",".ToCharArray());
                    PuzzleCoords = new Vector3(float.Parse(record[0]), float.Parse(record[1]), float.Parse(record[2]));
                    float z = Original.transform.position.z;
                    PuzzleCoords.z = z;
                    PuzzleCoords.x += OrigImage.transform.position.x;
                    PuzzleCoords.y += OrigImage.transform.position.y;
                    break;
                }
            }
        }

        return PuzzleCoords;
    }

    /// <summary>
    /// One piece: its texture name, its final position relative to the background and its scattered
    /// start position.
    /// </summary>
    private class PuzzleSheetData
    {
        public String PuzzleName = string.Empty;
        public Vector3 OrigPos;
        public Vector3 FinalPos;
        public GameObject gObj;
    }

    private List<PuzzleSheetData> Puzzles;

    /// <summary>
    /// The coordinate file lists, after each "puzzle_&lt;complexity&gt;" header, a background line
    /// "name;x,y,z", a piece count, then one line per piece as "name;fx,fy,fz;ox,oy,oz". This
    /// places the background, records each piece's final and start coordinates, creates the piece
    /// objects from textures, cuts their images out of tex and registers them as draggable. The
    /// returned array has one slot per file line, so only the first Puzzles.Count entries are
    /// filled.
    /// </summary>
    private GameObject[] CreatePuzzleSheets(Texture tex, GameObject Original, string _Complexity)
    {
        string text = eu.LoadText("PuzzleData/PuzzlesCoords_" + DeviceObj.DeviceScreen, eu.LoadingMethod.FromResources, ".txt");
        string[] lines = text.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        float OffsetY = -1.5f;

        switch (DeviceObj.DeviceScreen)
        {
            case DeviceObj.ScreenType.iPod4:
                OffsetY = -2.5f;
                break;
            case DeviceObj.ScreenType.iPad:
                // This reads the Complexity field, not _Complexity; on iPad only complexity 0 gets
                // the larger downward offset.
                if (Complexity == 0)
                {
                    OffsetY = -2.5f;
                }
                break;
        }

        List<Vector3> tempOrigCoords = new List<Vector3>();
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].ToLower().StartsWith("puzzle"))
            {
                string[] record = lines[i].Split("_".ToCharArray());
                if (record[1].Trim(" \r".ToCharArray()) == _Complexity)
                {
                    Puzzles = new List<PuzzleSheetData>();
                    i++;
                    record = lines[i].Trim(" \r".ToCharArray()).Split(";".ToCharArray());
                    record = record[1].Split(",".ToCharArray());
                    float AboveHeight = 150;
                    // Raising the far plane by AboveHeight keeps the raised background and pieces
                    // in view; HideCharacter restores the saved value.
                    Camera.main.farClipPlane += AboveHeight;
                    Vector3 PuzzleCoords = new Vector3(float.Parse(record[0]), float.Parse(record[1]),
                                                       float.Parse(record[2]));
                    // The background sits 200 above the saved image depth, and pieces start 20
                    // below that after the z -= 20 step.
                    float z = SavedOrigImagePos.z + AboveHeight + 50;
                    PuzzleCoords.z = z;
                    PuzzleCoords.x += SavedOrigImagePos.x;
                    PuzzleCoords.y += SavedOrigImagePos.y;
                    Background.transform.position = PuzzleCoords;

                    GameObject BckgContainer = GameObject.Find("Content");
                    Background.transform.parent = BckgContainer.transform;

                    i++;
                    NumOfPuzzles = Int32.Parse(lines[i].Trim(" \r".ToCharArray()));
                    i++;
                    z -= 20;
                    float minZ = Single.PositiveInfinity;
                    float maxZ = Single.NegativeInfinity;
                    float maxX = Single.NegativeInfinity;
                    for (int j = 0; j < NumOfPuzzles; j++)
                    {
                        record = lines[i].Trim(" \r".ToCharArray()).Split(";".ToCharArray());
                        PuzzleSheetData Puzzle = new PuzzleSheetData();
                        Puzzle.PuzzleName = record[0];
                        String[] coords = record[1].Split(",".ToCharArray());
                        PuzzleCoords = new Vector3(float.Parse(coords[0]), float.Parse(coords[1]), float.Parse(coords[2]));
                        if (PuzzleCoords.z > maxZ)
                        {
                            maxZ = PuzzleCoords.z;
                        }
                        if (PuzzleCoords.z < minZ)
                        {
                            minZ = PuzzleCoords.z;
                        }
                        Puzzle.FinalPos = PuzzleCoords;
                        coords = record[2].Split(",".ToCharArray());
                        PuzzleCoords = new Vector3(float.Parse(coords[0]), float.Parse(coords[1]),
                                                   float.Parse(coords[2]));
                        Puzzle.OrigPos = PuzzleCoords;
                        tempOrigCoords.Add(PuzzleCoords);
                        Puzzles.Add(Puzzle);
                        i++;
                    }

                    // Start positions are passed through CoordsRandomizer, so a piece's start slot
                    // may come from another piece's line.
                    tempOrigCoords = eu.CoordsRandomizer(tempOrigCoords);
                    // Final z values are rebased so the largest listed fz lands on z. zOrig equals
                    // the smallest rebased value; for example, fz values 3 and 5 with z 190 give
                    // final z 188 and 190, and every start position gets z 188.
                    float zOrig = z + minZ - maxZ;
                    for (int j = 0; j < NumOfPuzzles; j++)
                    {
                        PuzzleSheetData Puzzle = Puzzles[j];
                        PuzzleCoords = Puzzle.FinalPos;
                        PuzzleCoords.z = z + PuzzleCoords.z - maxZ;
                        Puzzle.FinalPos = PuzzleCoords;

                        PuzzleCoords = tempOrigCoords[j];
                        PuzzleCoords.z = zOrig;
                        Puzzle.OrigPos = PuzzleCoords;
                    }
                    break;
                }
            }
        }

        

        GameObject[] ObjOrPrefab = new GameObject[lines.Length];

        float xPos = 0;
        float yPos = 0;
        ButtonObj btnOrigImage = null;
        ButtonsGroup.LockAll(ButtonGroupType.Draggable);
        for (int i = 0; i < Puzzles.Count; i++)
        {
            string PuzzleName = Puzzles[i].PuzzleName;
            float x = Puzzles[i].FinalPos.x;
            float y = Puzzles[i].FinalPos.y;

            GameObject NewPuzzle = 
                ButtonObj.CreateObjectFromTexture(PuzzleName, "PuzzleData/Textures/" + PuzzleName);
            

            Puzzles[i].gObj = NewPuzzle;
            ObjOrPrefab[i] = NewPuzzle;
            
            NewPuzzle.transform.parent = Background.transform;
            // Local z steps back by Heap_zStep per index, so later pieces sit in front of earlier
            // ones under the background.
            NewPuzzle.transform.localPosition = new Vector3(x, y,
                                                            -zStackManager.Heap_zStep*(i + 1));

            // Turns the centre-relative final x,y into the lower-left corner of a texture-sized
            // cut rectangle. For example, background half width 400, x 50, texture width 100 and
            // shift 0 give a left edge of 400, with BckgShift moving the cut to match the centred
            // background area.
            Rect RectToDrawImage = new Rect(x + Background.GetComponent<Renderer>().bounds.extents.x - NewPuzzle.GetComponent<Renderer>().sharedMaterial.mainTexture.width/2 + this.BckgShift.x,
                                            y + Background.GetComponent<Renderer>().bounds.extents.y - NewPuzzle.GetComponent<Renderer>().sharedMaterial.mainTexture.height/2 + this.BckgShift.y,
                                            NewPuzzle.GetComponent<Renderer>().sharedMaterial.mainTexture.width, NewPuzzle.GetComponent<Renderer>().sharedMaterial.mainTexture.height);

            CutPartOfImage.MakePuzzleImage(tex, RectToDrawImage, NewPuzzle, 1, "PuzzleShader");
            ButtonObj.CreateButtonObj(NewPuzzle, ButtonAreaType.RectBtn, ButtonGroupType.Draggable, ButtonType.TactButton, new Rect(), string.Empty);

            GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[NewPuzzle];

            // The snap target PositionCheck uses: final offset plus the background's world
            // position, lowered by OffsetY, with the rebased final z.
            Vector3 FinalPos = Puzzles[i].FinalPos + Background.transform.position;
            FinalPos.y += OffsetY;
            FinalPos.z = Puzzles[i].FinalPos.z;
            GGO.FinalPos = FinalPos;
        }
        eu.UpdateChildrenCoords(Background);
        
        return ObjOrPrefab;
    }

    /// <summary>
    /// Gathers every piece to the background centre, 20 in front of it, while spinning it once over
    /// twice the interval. It then moves each piece to its start position offset by the
    /// background's x and y, and stores that in GeneralGameObject.OrigPos as the return point for
    /// missed drops. Dragging is unlocked only after both moves have had their time.
    /// </summary>
    private IEnumerator SpreadPuzzles()
    {
        float MovingInterval = .5f;
        
        for (int iPzl=0; iPzl < Puzzles.Count; iPzl++)
        {
            GameObject gObj = Puzzles[iPzl].gObj;
            Vector3 goPos;
            goPos.x = Background.transform.position.x;
            goPos.y = Background.transform.position.y;
            goPos.z = Background.transform.position.z - 20;
            RotatingObj rObj = new RotatingObj(gObj, 360 * Vector3.forward, transform, 2 * MovingInterval);
            MovingObj mObj = new MovingObj(gObj, goPos, false, true, MovingInterval, false);
        }

        yield return new WaitForSeconds(MovingInterval);

        for (int iPzl = 0; iPzl < Puzzles.Count; iPzl++)
        {
            GameObject gObj = Puzzles[iPzl].gObj;
            Vector3 goPos = Puzzles[iPzl].OrigPos;
            goPos.x = goPos.x + Background.transform.position.x;
            goPos.y = goPos.y + Background.transform.position.y;
            
            MovingObj mObj = new MovingObj(gObj, goPos, false, true, MovingInterval, false);
            GeneralGameObject GGO = GeneralGameObject.GeneralObjectsList[gObj];
            GGO.OrigPos = goPos;
        }

        yield return new WaitForSeconds(MovingInterval);

        ButtonsGroup.UnlockAll(ButtonGroupType.Draggable);
        ButtonsGroup.UnlockAllGroups();
    }
 
}
