/*
 * At Start, fills a Row by Colunm grid with copies of TilePerfabs as children of this object, each
 * scaled to TileScale.
 */
using UnityEngine;
public class TileMap : MonoBehaviour {

    public Vector2 StartPoint;
    public int Row = 50;
    public int Colunm = 50;
    public GameObject TilePerfabs;
    public Vector2 TileScale;
    public float Width = 2.0f;
    public float Height = 2.0f;
	// Use this for initialization
	void Start () {
        renderTileMap();
	}
    /// <summary>
    ///渲染地图
    /// </summary>
    private void renderTileMap()
    {
        for(int i=0;i<Row;i++)
        {
            for(int j=0;j<Colunm;j++)
            {
                // i steps right and j steps down from StartPoint, at z -1. Example: StartPoint
                // (0,0), Width and Height 2, i 1 and j 2 give (2, -4, -1).
                float x = StartPoint.x+i * Width;
                float y = StartPoint.y-j * Height;
                GameObject go = Instantiate(TilePerfabs, new Vector3(x, y, -1), Quaternion.identity);
                go.transform.SetParent(this.transform);
                go.transform.localScale = TileScale;
            }
        }
    }
}
