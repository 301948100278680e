/*
 * Converts shape JSON exported from an external editor into the game's ShapeData and PackData.
 * DoConvertAsset parses one TextAsset into XFlowData, recentres the vertices on their bounding-box
 * centre, and sorts each edge by its lock and repeat fields into arrow, repeat or normal edges,
 * stored as vertex index pairs rather than ids. ConvertListAssetToPack runs this over an ordered
 * list of assets, numbers the shapes, applies the pack colours and logs the pack JSON. Both are
 * run from the inspector, and the serialized fields show the last result.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConvertXFlowData : MonoBehaviour
{
    [Header("Test convert 1 shape")]
    [SerializeField] private TextAsset asset;
    [SerializeField] private XFlowData xflowData;
    [SerializeField] private ShapeData shapeData;

    [Header("Convert pack!")]
    [SerializeField] private int packId;
    [SerializeField] private string packName;
    [SerializeField] private List<TextAsset> listAsset;
    [SerializeField] private PackData packData;
    [SerializeField] private string edgeColor = "9F66B9";
    [SerializeField] private string verticeColor = "9275DE";
    [SerializeField] private string drawColor = "9F66B9";

    [ContextMenu("Convert Asset")]
    public void ConvertAsset()
    {
        shapeData = DoConvertAsset(asset);
    }

    private ShapeData DoConvertAsset(TextAsset pAsset)
    {
        string jsonData = pAsset.text;
        // The parsed data is kept in the xflowData field, so the inspector shows the last parsed
        // asset.
        xflowData = JsonUtility.FromJson<XFlowData>(jsonData);
        ShapeData data = new ShapeData();
        data.packId = packId;
        // add positions of shape
        var vertices = xflowData.vertices;
        var center = xflowData.Center();
        for (int i= 0; i < vertices.Count; i++)
        {
            // Positions are taken relative to the bounding-box centre, with y flipped since the
            // editor's y grows downward; with x from 0 to 200 the centre is 100, so x=40 becomes -60.
            data.vertices.Add(new Vector2(vertices[i].x - center.x, center.y - vertices[i].y));
        }
        // add edges of shape
        foreach(var edge in xflowData.edges)
        {
            // Edge ends become indexes into vertices, and an id that is not found becomes -1.
            var edgeEnds = xflowData.EdgeIntData(edge);
            // The lock check comes first, so a locked edge with repeat above 1 still goes to
            // arrowEdges.
            if (edge.@lock)
            {
                data.arrowEdges.Add(edgeEnds);
            }
            else
            {
                if (edge.repeat > 1)
                    data.repeatEdges.Add(edgeEnds);
                else
                    data.edges.Add(edgeEnds);
            }
        }
        return data;
    }

    public void ConvertListAssetToPack()
    {
        packData = new PackData();
        packData.name = packName;
        packData.packId = packId;
        for (int i = 0; i< listAsset.Count; i++)
        {
            var data = DoConvertAsset(listAsset[i]);
            // The shape id is the pack id followed by a two-digit position: pack 3 and the first
            // asset give "301", which becomes 301, and pack 12 with the tenth asset gives 1210.
            // From the hundredth asset on, the position takes three digits.
            data.shapeId = int.Parse(string.Format("{0}{1:00}", packId, i + 1));
            data.packId = packId;
            data.edgeColor = edgeColor;
            data.verticeColor = verticeColor;
            data.drawColor = drawColor;
            packData.shapeDatas.Add(data);
        }

        // The pack JSON is only written to the log and is not saved anywhere.
        Debug.LogError(JsonUtility.ToJson(packData));
    }
}

[System.Serializable]
public class XFlowData
{
    public List<Edge> edges;
    public Color color;
    public List<Vertex> vertices;
    public Graph graph;

    [System.Serializable]
    public class Edge
    {
        public string end;
        public bool @lock;
        public int id;
        public string start;
        public int repeat;
    }

    [System.Serializable]
    public class Color
    {
        public string nav_bar_text;
        public string line_tmp;
        public string hint_circle;
        public string line_act;
        public string btn_circle;
        public string back;
        public string vertex;
        public string hint_color;
        public string nav_bar;
        public string line_def;
        public string hint_text;
    }

    [System.Serializable]
    public class Vertex
    {
        public int x;
        public string id;
        public int y;
    }

    [System.Serializable]
    public class Graph
    {
        public int height;
        public int width;
    }

    public Vector2Int EdgeIntData(Edge edge)
    {
        var startId = IndexOfV(edge.start);
        var endId = IndexOfV(edge.end);
        return new Vector2Int(startId, endId);
    }

    public Vector2 Center()
    {
        // The starting bounds only work for coordinates between 0 and 10000. With vertices at x 20
        // and 180, min is 20 and max is 180, so the centre x is 100. An empty vertex list gives
        // (5000, 5000).
        var xMin = 10000;
        var xMax = 0;
        var yMin = 10000;
        var yMax = 0;

        foreach(var vertex in vertices)
        {
            xMin = Mathf.Min(vertex.x, xMin);
            xMax = Mathf.Max(vertex.x, xMax);

            yMin = Mathf.Min(vertex.y, yMin);
            yMax = Mathf.Max(vertex.y, yMax);
        }

        return new Vector2((xMin + xMax), (yMin + yMax)) * .5f;
    }

    public int IndexOfV(string vId)
    {
        for (int i= 0; i < vertices.Count; i++)
        {
            // Null or empty ids never match, and the first equal id wins, so duplicate ids resolve
            // to the lower index.
            if (!string.IsNullOrEmpty(vertices[i].id) && vertices[i].id.CompareTo(vId) == 0)
                return i;
        }
        return -1;
    }
}
