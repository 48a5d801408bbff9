/*
 * Builds the horizontal snap-scroll list of stages, with one StageView per track that has a stage
 * of the same id, in track index order. FillData reuses views it already holds by id and creates
 * views only for new ids, then jumps to a newly unlocked stage or to the last played one.
 * isChanging stays true during the rebuild, so CheckCurrentStage ignores scrolling.
 * CheckCurrentStage fades out the music, then makes the stage on screen current and plays its
 * track. Awake stores the static instance that ResetView uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class StageListView : MonoBehaviour
{
    /// <summary>
    /// Views held by this list; lookups match each view's stage.id against a track id.
    /// </summary>
    private List<StageView> listView = new List<StageView>();
    public HorizontalScrollSnap uiListView;
    public static StageListView instance; 
    public bool isChanging = false;

    public void Awake()
    {
        instance = this;
    }

    public void FillData(bool reset)
    {
        // Blocks CheckCurrentStage while views are added or refilled.
        isChanging = true;
        if (reset)
            ResetView();
        if (GameUIManager.userData != null && GameUIManager.userData.stages != null && GameUIManager.userData.tracks != null)
            foreach (var track in GameUIManager.userData.tracks.OrderBy(x => x.index))
            {
                try
                {
                    // Tracks without a stage of the same id get no view.
                    Stage stage = GameUIManager.userData.stages.FirstOrDefault(x => x.id == track.id);
                    if (stage != null)
                    {
                        StageView stageView;
                        if (!listView.Any(x => x.stage.id == track.id))
                        {
                            var go = uiListView.GetDetailView();
                            stageView = uiListView.GetUIView<StageView>(go);
                            stageView.FillData(stage, track);
                            listView.Add(stageView);
                            uiListView.AddChild(stageView.gameObject);
                        }
                        else
                        {
                            stageView = listView.FirstOrDefault(x => x.stage.id == track.id);
                            if (stageView != null)
                                stageView.FillData(stage, track);
                        }
                        

                    }
                }
                catch (Exception ex)
                {
                    // A failing track is logged and the loop moves on to the next one.
                    UILogView.LogError("StageListView UpdateLayout: " + ex.Message);
                }
            }

        // A pending unlock is used once and then set to 0, so later fills return to lastPlayStage.
        // A value of 0 is treated as none.
        if (GameUIManager.newTrackUnlock != 0)
        {
            uiListView.UpdateLayout();
            uiListView.GoToScreen(GameUIManager.newTrackUnlock);
            GameUIManager.newTrackUnlock = 0;
        }
        else
        {
            uiListView.UpdateLayout();
            uiListView.GoToScreen(GameUIManager.userData != null ? GameUIManager.userData.lastPlayStage : 0);
        }
        
        isChanging = false;
    }

    /// <summary>
    /// Does nothing until an instance has run Awake. It removes the StageView components and the
    /// scroll children's GameObjects, then returns to the first screen.
    /// </summary>
    public static void ResetView()
    {
        if (instance != null)
        {
            foreach (var stageView in instance.listView)
            {
                Destroy(stageView);
            }

            instance.listView.Clear();
            instance.uiListView.RemoveAllChildren(out GameObject[] removedItems);
            foreach (var item in removedItems)
            {
                Destroy(item);
            }
            instance.uiListView.GoToScreen(0);
        }
    }

    public void IsChanging(bool _isChanging)
    {
        isChanging = _isChanging;
    }

    public void StopMusic()
    {
        UIManager.MusicFadeOut(0.1f);
    }

    public void CheckCurrentStage()
    {
        if (!isChanging)
            UIManager.instance.StartCoroutine(DoCheckCurrentStage());
    }

    System.Collections.IEnumerator DoCheckCurrentStage()
    {
        // Waits for the fade, then checks isChanging again because a rebuild may have started
        // meanwhile.
        yield return UIManager.instance.DoMusicFadeOut(0.1f);
        if (!isChanging)
            GetCurrentStage();
    }

    void GetCurrentStage()
    {
        // Skipped while the toast's deActiveObject is active.
        if (!GameUIManager.Toast.deActiveObject.activeSelf && GameUIManager.userData.stages != null && GameUIManager.userData.tracks != null)
        {
            var stageView = uiListView.GetCurrentView<StageView>();
            if (stageView != null)
                if (GameUIManager.curTrack == null || GameUIManager.curTrack.id != stageView.track.id || !UIManager.instance.musicAudioSource.isPlaying)
            {
                // The result of CheckTrackUnlock replaces the view's stage before it becomes the
                // current stage.
                stageView.stage = GameUIManager.CheckTrackUnlock(stageView.stage);
                GameUIManager.curStage = stageView.stage;
                GameUIManager.curTrack = stageView.track;
                GameUIManager.curStageView = stageView;
                GameUIManager.curStageView.FillData(stageView.stage, stageView.track);
                GameUIManager.curStageView.imageLoad.fillAmount = 0;
                UIManager.MusicPlay(GameUIManager.curTrack.source, 0, true, 0.05f);
            }
        }
    }
}
