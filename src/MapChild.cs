/*
 * Shows one tile of the generated road and keeps the PlayerState it stands for. SetType first
 * hides every piece and zeroes the rotation through Reset. It then copies the code's type, jump
 * flag and time, and picks which piece to show and how to turn it from the tile's own type
 * together with the type before it. GetRotateByType later reads those choices back as an angle for
 * decorations placed on the tile, so SetType must run before it.
 */
using DG.Tweening;
using UnityEngine;

public class MapChild : MonoBehaviour
{
    //Object
    public GameObject action;
    public GameObject star;

    public GameObject upright;
    public GameObject upleft;
    public GameObject rightup;
    public GameObject leftup;
    public GameObject normal;
    public GameObject start;
    public GameObject end;
    public GameObject trash;

    //PlayerState
    public PlayerState playerState = new PlayerState();

    /// <summary>
    /// Hides every piece except trash and returns rotation to 0, so a tile reused from the pool
    /// shows nothing from its last use; the trash reference is only dropped.
    /// </summary>
    private void Reset() 
    {
        action.SetActive(false);
        star.SetActive(false);

        upright.SetActive(false);
        upleft.SetActive(false);
        rightup.SetActive(false);
        leftup.SetActive(false);
        normal.SetActive(false);
        start.SetActive(false);
        end.SetActive(false);

        transform.SetRotation2D(0,Space.World);
        trash = null;
    }

    public void SetType(PlayerState code, MapType preType) 
    {
        Reset();
        playerState.mapType = code.mapType;
        playerState.isJump = code.isJump;
        playerState.atTime = code.atTime;
        // The star flag is cleared on every retype; MapRegenaration.Reset places stars afterwards.
        playerState.isStar = false;
        // The action marker shows only for types ordered at or after UP.
        action.SetActive(playerState.mapType >= MapType.UP);

        if (playerState.mapType == MapType.START)
        {
            start.SetActive(true);
        }
        else if (playerState.mapType == MapType.END)
        {
            end.SetActive(true);
        }
        else if (playerState.mapType == MapType.NORMAL)
        {
            normal.SetActive(true);
            // A straight piece turns to follow the incoming direction: 45 degrees after LEFTUP,
            // -45 after RIGHTUP, and upright after UP or NORMAL.
            if (preType == MapType.UP || preType == MapType.NORMAL)
            {
                transform.SetRotation2D(0, Space.World);
            }
            else if (preType == MapType.LEFTUP)
            {
                transform.SetRotation2D(45, Space.World);//45
            }
            else if (preType == MapType.RIGHTUP)
            {
                transform.SetRotation2D(-45, Space.World);//-45
            }
        }
        else if (playerState.mapType == MapType.UP)
        {
            // An UP tile shows a corner piece matching the incoming diagonal; type pairs not
            // listed in these branches leave every piece hidden.
            if (preType == MapType.UP || preType == MapType.NORMAL)
            {
                normal.SetActive(true);
                transform.SetRotation2D(0, Space.World);
            }
            else if (preType == MapType.LEFTUP)
            {
                leftup.SetActive(true);
            }
            else if (preType == MapType.RIGHTUP)
            {
                rightup.SetActive(true);
            }
        }
        else if (playerState.mapType == MapType.RIGHTUP)
        {
            if (preType == MapType.RIGHTUP)
            {
                normal.SetActive(true);
                transform.SetRotation2D(-45, Space.World);
            }
            else if (preType == MapType.UP || preType == MapType.NORMAL)
            {
                upright.SetActive(true);
            }
        }
        else if (playerState.mapType == MapType.LEFTUP)
        {
            if (preType == MapType.LEFTUP)
            {
                normal.SetActive(true);
                transform.SetRotation2D(45, Space.World);
            }
            else if (preType == MapType.UP || preType == MapType.NORMAL)
            {
                upleft.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Straight pieces report their real rotation, for example 45 after LEFTUP. Left corners give
    /// 22.5, and anything else, including right corners and start or end pieces, gives -22.5.
    /// </summary>
    public float GetRotateByType()
    {
        if (normal.activeSelf)
        {
            return transform.GetRotation2D(Space.World);
        }
        else if (leftup.activeSelf || upleft.activeSelf)
        {
            return 22.5f;
        }
        return -22.5f; 
    }
}
