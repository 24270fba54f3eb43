/*
 * Holds per-tile state used by GameManager: the color index, the grid indexes, the selected mark
 * of the flood fill, and desPosition, which is set before updatePosition is called.
 */
using UnityEngine;
using DG.Tweening;

public class Star : MonoBehaviour {

    private float MOVE_SPEED = 100f;
    public int color;//颜色
    public Vector2 desPosition;//目标位置
    public bool selected;//是否被选择

    public int index_i;
    public int index_j;
    /// <summary>
    /// Tweens each axis that differs from desPosition over 0.1s. When the tile is below or left of
    /// the destination on an axis, it is also placed there at once, so only downward and leftward
    /// moves show as motion.
    /// </summary>
    public void updatePosition()
    {
        if (desPosition.y != this.transform.localPosition.y)
        {
            this.gameObject.transform.DOLocalMoveY(desPosition.y, 0.1f);
            if (this.transform.localPosition.y < desPosition.y)
            {
                this.transform.localPosition = new Vector2(this.transform.localPosition.x,desPosition.y);
            }
        }

        if (desPosition.x != this.transform.localPosition.x)
        {
            this.gameObject.transform.DOLocalMoveX(desPosition.x, 0.1f);
            if (this.transform.localPosition.x < desPosition.x)
            {
                this.transform.localPosition = new Vector2(desPosition.x, this.transform.localPosition.y);
            }
        }
    }
    public void setIndex_ij(int i, int j)
    {
        index_i = i;
        index_j = j;
    }
    public int GetIndexI()
    {
        return index_i;
    }
    public int GetIndexJ()
    {
        return index_j;
    }
}
