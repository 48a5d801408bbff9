/*
 * Turns a MIDI file into a playable road of MapChild tiles and feeds the player its actions.
 * Regenarate(fileName) parses the file on a worker thread into mapCodes. Update notices that the
 * thread has stopped and starts DoRegenarate on the main thread, which builds tiles from the first
 * track's codes over several frames while filling the loading bar. Each action tile's PlayerState
 * also goes into playerActionQueue, which the player drains through GetNextAction. After the
 * loading canvas hides, DoUpdateRoad keeps only tiles near the player active, and Reset refills
 * the queue and places stars for a replay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DG.Tweening;
using MidiCS;
using MidiCS.Events;
using UnityEngine;
using Random = UnityEngine.Random;

public class MapRegenaration : MonoBehaviour
{
    public static MapRegenaration instance;
    public MapChild mapPrefabs;
    public TrashChild[] trashObjPrefabs;

    public MidiFile midiFile;
    public PlayerController player;
    /// <summary>
    /// Holds the same PlayerState objects that are stored on the action tiles, in road order.
    /// </summary>
    public Queue<PlayerState> playerActionQueue;
    private List<MapChild> allMaps;
    private List<TrashChild> allTrashes;
    /// <summary>
    /// Written by the worker thread in Regenarate and read on the main thread only after that
    /// thread stops; it holds one list per track that has note-on events.
    /// </summary>
    public List<List<PlayerState>> mapCodes = new List<List<PlayerState>>();

    /// <summary>
    /// Share of the loading bar counted as done before tiles are built; building fills the
    /// remaining 0.1.
    /// </summary>
    public static float startFillAmount = 0.9f;
    private Thread genThread;
    public bool isLoading;
    private Vector3 currPosGen;
    private PlayerState lastCode;
    private int trashCount;

    public int totalActions;

    /// <summary>
    /// Returns null when the queue is empty, so callers must handle running out of actions. Needs
    /// Awake to have set instance first.
    /// </summary>
    public static PlayerState GetNextAction()
    {
        if (instance.playerActionQueue.Any())
        {
            return instance.playerActionQueue.Dequeue();
        }

        return null;
    }

    private void Awake()
    {
        Application.targetFrameRate = 60;
        instance = this;
        playerActionQueue = new Queue<PlayerState>();
        player.gameObject.SetActive(false);
        allMaps = new List<MapChild>();
        allTrashes = new List<TrashChild>();
        // Pools are created here, before any Spawn call below.
        mapPrefabs.CreatePool(500);

        for (var i = 0; i < trashObjPrefabs.Length; i++)
        {
            trashObjPrefabs[i].CreatePool(100);
        }
    }

    private void Start()
    {
    }

    private void OnDisable()
    {
        // The road coroutine was started by name, so it can be stopped by name; setting isLoading
        // keeps DoUpdateRoad's body idle.
        StopCoroutine(nameof(DoUpdateRoad));
        isLoading = true;
        player.dynLight.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (genThread != null)
        {
            // Polled each frame; genThread is nulled at once so the build starts only one time per
            // parse.
            if (genThread.ThreadState.Equals(ThreadState.Stopped) ||
                genThread.ThreadState.Equals(ThreadState.Aborted))
            {
                genThread = null;
                isLoading = true;
                StartCoroutine(DoRegenarate());
            }
        }
    }

    public void ClearAll()
    {
        mapPrefabs.RecycleAll();
        for (var i = 0; i < trashObjPrefabs.Length; i++)
        {
            trashObjPrefabs[i].RecycleAll();
        }

        allMaps.Clear();
        allTrashes.Clear();
        // Clearing mapCodes matters because Regenarate appends track lists rather than replacing
        // them.
        mapCodes.Clear();
    }

    public void Regenarate(string fileName)
    {
        // Reads the file bytes on the calling thread; only parsing and step conversion run on the
        // worker.
        var bytes = UIManager.instance.allMidis[fileName];

        genThread = null;
        genThread = new Thread(() =>
        {
            midiFile = MidiFile.FromBytes(bytes);
            var allTracks = midiFile.Tracks.Where(t => t.Messages.Any(x => x is NoteOnEvent)).ToList();
            foreach (var t in allTracks)
            {
                var codes = t.midiToStepsCode(player.speed);
                mapCodes.Add(codes);
            }
        });
        genThread.Start();
    }

    IEnumerator DoUpdateRoad()
    {
        while (true)
        {
            var offset = GameUIManager.GetMapOffsetAppear();
            if (genThread == null && !isLoading)
            {
                var index = player.mapCount + 1;
                // Example: mapCount 20 and offset 10 give index 21, so tiles 6 to 11 are hidden
                // and 12 to 30 shown; tiles just behind the window switch off as the player moves
                // on.
                for (var i = index - offset - 5; i < index + offset; i++)
                {
                    if (i < 0)
                        continue;
                    if (i > allMaps.Count - 1)
                        break;
                    allMaps[i].gameObject.SetActive(i>index- offset);
                }

                // When not loading, this yield and the one below make each pass span two frames.
                yield return 0;
            }
            yield return 0;
        }
    }

    IEnumerator DoRegenarate()
    {
        // Waits for the whole road build before showing the player and handing it the first
        // action.
        yield return Regenarate(player.speed);
        player.nextAction = GetNextAction();
        player.gameObject.SetActive(true);
        player.EnableTouch(true);
        CameraFollow.instance.SetZoom(5);
    }

    IEnumerator Regenarate(float speed)
    {
        player.dynLight.ResetColliderOnScene();
        playerActionQueue.Clear();
        currPosGen = Vector3.zero;
        // Starts as if the road came in going UP at time 0, so the first code measures its
        // distance from time 0.
        lastCode = new PlayerState {atTime = 0f, mapType = MapType.UP};
        yield return RegenateMapAtLevel(0, currPosGen, speed);
    }

    public void Reset(int fromIndex = 0)
    {
        // c counts every tile, including start and straight pieces, so fromIndex is a tile index,
        // not an action number.
        var c = 0;
        playerActionQueue.Clear();
        foreach (var t in allMaps)
        {
            // Only the first 10 tiles start visible; DoUpdateRoad shows the rest as the player
            // moves.
            t.gameObject.SetActive(c < 10);

            t.star.SetActive(false);
            t.playerState.isStar = false;
            if (t.playerState.mapType >= MapType.UP && c >= fromIndex)
            {
                playerActionQueue.Enqueue(t.playerState);
            }

            c++;
        }

        var star1Index = 0;
        var star2Index = 0;
        // Stars go near 40% and 70% of the song's duration.
        GetStart(.4f, out star1Index);
        GetStart(.7f, out star2Index);
        // Index 0 from GetStart means no suitable tile was found, so that star is skipped.
        if (star1Index != 0)
        {
            // A star tile shows the star in place of the action marker.
            allMaps[star1Index].action.SetActive(false);
            allMaps[star1Index].star.SetActive(true);
            allMaps[star1Index].playerState.isStar = true;
        }

        if (star2Index != 0)
        {
            allMaps[star2Index].action.SetActive(false);
            allMaps[star2Index].star.SetActive(true);
            allMaps[star2Index].playerState.isStar = true;
        }

        // The last tile, which after a build is the END piece, also shows a star, though its
        // isStar flag is not set.
        allMaps[allMaps.Count - 1].star.SetActive(true);
        totalActions = playerActionQueue.Count;
    }

    public void RemovePreviosLevel(int currLevel)
    {
        // Iterates a copy because tiles are removed from allMaps inside the loop.
        var temp = new List<MapChild>();
        for (var i = 0; i < allMaps.Count; i++)
        {
            temp.Add(allMaps[i]);
        }

        for (var i = 0; i < temp.Count; i++)
        {
            temp[i].Recycle();
            allMaps.Remove(temp[i]);
        }
    }

    public IEnumerator RegenateMapAtLevel(int level, Vector3 pos, float speed)
    {
        trashCount = 0;
        GameUIManager.curStageView.imageLoad.fillAmount = startFillAmount;
        // Only the first track's codes drive the road.
        var count = mapCodes[0].Count;
        for (var i = 0; i < count; i++)
        {
            if (i % 20 == 19)
            {
                // Every 20th code updates the bar and waits 0.1 s so the frame can draw; for
                // example, count 200 and i 99 give 0.9 + 99 × 0.1 / 200 ≈ 0.95.
                GameUIManager.curStageView.imageLoad.fillAmount = startFillAmount + i * (1 - startFillAmount) / count;
                yield return new WaitForSeconds(.1f);
            }

            GenarateMapAtIndex( i, speed);
        }
        totalActions = playerActionQueue.Count;
        player.dynLight.gameObject.SetActive(true);
        GameUIManager.curStageView.imageLoad.fillAmount = 1;
        // isLoading clears and the road coroutine starts only once the stage canvas has finished
        // hiding.
        GameUIManager.instance.stagesCanvas.Hide(() =>
        {
            GameUIManager.Toast.Hide(true);
            GameUIManager.curStageView.imageLoad.fillAmount =0;
            isLoading = false;
            // Started by name so that OnDisable can stop it with StopCoroutine(nameof(...)).
            StartCoroutine(nameof(DoUpdateRoad));
        });

        yield return null;
    }

    private void GenarateMapAtIndex(int i, float speed)
    {
        // The first call places the START piece at the origin, ahead of any code.
        if (i == 0)
        {
            var map = mapPrefabs.Spawn();
            map.SetType(new PlayerState {mapType = MapType.START}, MapType.NORMAL);
            map.transform.SetParent(transform, false);
            map.transform.position = Vector3.zero;
            allMaps.Insert(0, map);
        }

        var count = mapCodes[0].Count;
        var preTime = lastCode.atTime;
        var preType = lastCode.mapType;
        var curr = mapCodes[0][i];
        var next = i < count - 1 ? mapCodes[0][i + 1] : new PlayerState();
        // Distance in world units from the last action's time: a 0.5 gap at speed 0.1 gives 0.5 ×
        // 6 = 3.
        var duration = (curr.atTime - preTime) * (speed * 60);
        // The direction comes from the previous action's type, since the road keeps that heading
        // until the new action.
        var xDir = PlayerState.GetVelocity((int)preType);
        if (curr.mapType >= MapType.UP)
        {
            // Only action codes move the generation point and update lastCode, so straight
            // segments between two actions are measured from the earlier action.
            currPosGen += xDir * duration;
            var map = mapPrefabs.Spawn();
            map.SetType(curr, preType);
            map.transform.SetParent(transform, false);
            map.transform.position = currPosGen;
            map.transform.localScale = Vector2.one;
            map.playerState.point = map.transform.position;
            lastCode = curr;
            // No trash goes on jump tiles or within two codes of either end; the side alternates
            // with the parity of trashCount.
            if (i < count - 2 && i >= 2 && !curr.isJump)
            {
                SpawnTrash(map, -1, 1, trashCount % 2 == 0 ? -1 : 1);
            }

            map.gameObject.SetActive(false);
            allMaps.Add(map);
            playerActionQueue.Enqueue(map.playerState);
        }
        else if (curr.mapType == MapType.NORMAL)
        {
            // A straight segment starts half a unit past the last action tile; after a jump it is
            // shortened and pushed forward by 2.5 to leave a gap.
            var pos = currPosGen + xDir * .5f;
            if (lastCode.isJump)
            {
                duration -= 2.5f;
                pos += xDir * 2.5f;
            }

            // Gaps of 1 unit or less get no segment. For example, duration 4 without a preceding
            // jump gives scaleY 3 and a trash size of 3 / 2 = 1.
            if (duration - 1 > 0)
            {
                var scaleY = Mathf.Abs(duration - 1);
                if (next.isJump)
                {
                    // The segment is stretched half a unit more when the next action is a jump.
                    scaleY += .5f;
                }
                var map = mapPrefabs.Spawn();
                map.SetType(new PlayerState {atTime = curr.atTime}, preType);
                map.transform.SetParent(transform, false);
                map.transform.position = pos;
                map.transform.SetScale(1, scaleY);
                if (scaleY >= 1 && i >= 2 && i < count - 2)
                {
                    int size = Mathf.FloorToInt(scaleY) / 2;
                    SpawnTrash(map, -1, size, trashCount % 2 == 0 ? -1 : 1);
                }

                map.gameObject.SetActive(false);
                allMaps.Add(map);
            }
        }

        //enable last wall
        if (i == count - 1)
        {
            // The last tile is swapped for an END piece in the same place, and the old tile goes
            // back to the pool.
            var last = allMaps[allMaps.Count - 1];
            allMaps.Remove(last);
            var map = mapPrefabs.Spawn();
            map.SetType(new PlayerState {mapType = MapType.END}, MapType.NORMAL);
            map.transform.SetParent(transform, false);
            map.transform.position = last.transform.position;
            allMaps.Add(map);
            last.Recycle();
        }
    }

    void SpawnTrash(MapChild map, int tIndex, int size, int xDir, bool isActive = true)
    {
        // Trash is skipped when the tile is less than 2.5 units above the last trash, which keeps
        // decorations spaced out; tIndex 0 bypasses this check.
        if (allTrashes.Count > 0 && tIndex != 0)
        {
            var lastTrash = allTrashes[allTrashes.Count - 1];
            if (map.transform.position.y - lastTrash.transform.position.y < 2.5f)
                return;
        }

        // Prefab 0 is used only when tIndex is 0; otherwise a prefab from index 1 up is picked,
        // since the int Range excludes its upper bound.
        var random = tIndex == 0 ? tIndex : Random.Range(1, trashObjPrefabs.Length);
        var trash = trashObjPrefabs[random].Spawn();
        trash.transform.SetParent(transform, false);
        trash.SetSize(size);
        if (random > 0)
        {
            // Decorated trash follows the tile's angle from GetRotateByType. Its child is turned
            // by a random step from -90 to 90 degrees and raised by a quarter of the tile's extra
            // length.
            var rot = map.GetRotateByType();
            // trashCount grows only here, so the left-right alternation changes only when such
            // trash is placed.
            trashCount++;
            trash.SetFlip(xDir, 1);
            trash.SetChildRotate(Random.Range(-2, 3) * 45 + rot);
            trash.SetChildPositionOffset((map.transform.GetScaleY() - 1) * Vector3.up * .25f);
            trash.transform.SetPosition(map.transform.position);
            trash.transform.SetRotation2D(rot);
        }
        else
        {
            var rot = map.transform.GetRotation2D();
            trash.transform.SetRotation2D(rot);
            trash.transform.SetPosition(map.transform.position);
        }

        trash.gameObject.SetActive(isActive);
        map.trash = trash.gameObject;
        allTrashes.Add(trash);
    }

    public MapChild GetStart(float process, out int index)
    {
        // Progress 0, or 1 and above, means the very beginning.
        if (process >= 1 || process == 0)
        {
            index = 0;
            return allMaps[0];
        }

        // The search starts ten tiles before the proportional index; for example, 300 tiles at 0.4
        // start at 110. It takes the first non-jump action tile at or after that share of the
        // song's duration, and if none is found it returns tile 0 with index 0.
        var i = Mathf.FloorToInt(allMaps.Count * process);
        for (var j = i - 10; j < allMaps.Count; j++)
        {
            if (j < 0)
                continue;
            if (allMaps[j].playerState.atTime >= process * midiFile.Duration && allMaps[j].playerState.mapType >= MapType.UP && !allMaps[j].playerState.isJump)
            {
                index = j;
                return allMaps[j];
            }
        }

        index = 0;
        return allMaps[0];
    }

    public MapChild GetEnd()
    {
        // Returns null when no tiles exist.
        if (allMaps.Count <= 0)
            return null;
        return allMaps[allMaps.Count - 1];
    }
}
