/*
 * Serializable pack and shape definitions read from JSON. A pack owns an ordered list of shapes. A
 * shape stores vertex positions and edges as vertex index pairs, split into normal, arrow and
 * repeat lists. The edge queries return the position of the matching pair in its list, or -1 when
 * there is none.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
public class PackData
{
    public string name;
    public int packId;
    public List<ShapeData> shapeDatas = new List<ShapeData>();

    public int nShape => shapeDatas.Count;
    public ShapeData GetShapeData(int shapeId)
    {
        foreach(var sData in shapeDatas)
        {
            if (sData.shapeId == shapeId)
                return sData;
        }
        // An unknown shape id falls back to the first shape.
        if (nShape > 0)
        {
            return shapeDatas[0];
        }
        return null;
    }

    public int GetShapeOrder(int shapeId)
    {
        for(int i = 0;i < nShape; i++)
        {
            // The order is one-based: the first shape gives 1.
            if (shapeId == shapeDatas[i].shapeId)
                return i + 1;
        }
        return -1;
    }
}

[System.Serializable]
public class ShapeData
{
    [HideInInspector] public int packId;
    public int shapeId;
    public int rotateZ = 0;

    public string verticeColor;
    public string edgeColor;
    public string drawColor;

    public List<Vector2> vertices = new List<Vector2>();
    public List<Vector2Int> edges = new List<Vector2Int>();
    public List<Vector2Int> arrowEdges = new List<Vector2Int>();
    public List<Vector2Int> repeatEdges = new List<Vector2Int>();

    public Vector2 PointAt(int index)
    {
        if (index < 0 || index >= vertices.Count)
        {
            // An out-of-range index reads vertex 0, but an empty vertex list still throws.
            index = 0;
        }
        return vertices[index];
    }

    public int nPoint => vertices.Count;

    public int IsNormalEdge(int vStart, int vEnd)
    {
        // Normal and repeat edges match in either direction: the stored pair (2,5) matches a query
        // of 5, 2.
        return this.IsEdge(vStart, vEnd, this.edges);
    }

    public int IsRepeatEdge(int vStart, int vEnd)
    {
        return this.IsEdge(vStart, vEnd, this.repeatEdges);
    }

    public int IsArrowEdge(int vStart, int vEnd)
    {
        // Arrow edges are directional: the pair (2,5) matches only start 2 and end 5.
        for(int i = 0; i < this.arrowEdges.Count; i++)
        {
            if (this.arrowEdges[i].x == vStart)
            {
                if (this.arrowEdges[i].y == vEnd)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    private int IsEdge(int vStart, int vEnd, List<Vector2Int> listEdge)
    {
        for (int i = 0; i < listEdge.Count; i++)
        {
            if (listEdge[i].x == vStart && listEdge[i].y == vEnd)
            {
                return i;
            }

            if (listEdge[i].x == vEnd && listEdge[i].y == vStart)
            {
                return i;
            }
        }
        return -1;
    }
}
