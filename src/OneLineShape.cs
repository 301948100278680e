/*
 * Builds the view of one shape from ShapeData, using one pooled dot image per point and one pooled
 * segment per edge, all taken from a SegmentGenerator. Objects are placed under dotRoot and
 * segmentRoot at data coordinates times ratioSize. SetupShape first returns the previous objects
 * to the pools, then creates the dots, then the edges in the order plain, arrow, repeat, and
 * finally rotates the whole shape; that creation order is the index FillEdge uses. ClearAllObject
 * releases objects by deactivating them, which is how the generator recognises them as free.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneLineShape : MonoBehaviour
{
    public ShapeData data
    {
        get
        {
            return mData;
        }
    }

    [SerializeField]
    protected RectTransform dotRoot;
    [SerializeField]
    protected RectTransform segmentRoot;
    
    [Header("debug"), SerializeField]
    protected ShapeData mData;
    
    [Header("Setup base"), SerializeField]
    protected float dotSize = 50f;
    [SerializeField]
    protected float edgeStrokeSize = 20f;
    [SerializeField]
    protected float ratioSize = 1;
    
    
    [SerializeField]
    protected List<Image> listDots = new List<Image>();
    [SerializeField]
    protected List<Segment> listEdges = new List<Segment>();
    
    public void SetVisible(bool pVisible)
    {
        dotRoot.gameObject.SetActive(pVisible);
        segmentRoot.gameObject.SetActive(pVisible);
    }

    public virtual void SetupShape(ShapeData shapeData, SegmentGenerator generator, Color dotColor, Color segColor)
    {
        // Clearing first deactivates the old dots and segments, so the generator can hand them
        // back for the new shape.
        ClearAllObject();
        mData = shapeData;
        
        //dots
        for (int i =0; i < mData.nPoint; i++)
        {
            CreateDot(generator, mData.PointAt(i), dotColor);
        }
        
        //edges
        foreach (Vector2Int e in mData.edges)
        {
            CreateEdge(generator, mData.PointAt(e.x), mData.PointAt(e.y), segColor);
        }

        //arrow edges
        foreach (Vector2Int e in mData.arrowEdges)
        {
            CreateEdge(generator, mData.PointAt(e.x), mData.PointAt(e.y), segColor);
        }
        
        //repeat edges
        foreach (Vector2Int e in mData.repeatEdges)
        {
            CreateEdge(generator, mData.PointAt(e.x), mData.PointAt(e.y), segColor);
        }
        
        //setup rotate
        SetupRotate();
    }

    protected virtual void SetupRotate()
    {
        // Negated so that a positive rotateZ turns the shape clockwise on screen.
        transform.localRotation = Quaternion.Euler(0, 0, -mData.rotateZ);
    }

    protected virtual void CreateDot(SegmentGenerator generator, Vector2 point, Color dotColor)
    {
        //new dot
        Image image = generator.GenNewDot();
        // A pooled image may keep an old transform, so scale and rotation are reset after
        // parenting.
        image.rectTransform.SetParent(dotRoot);
        image.rectTransform.localScale = Vector3.one;
        image.rectTransform.localRotation = Quaternion.identity;
        // For example, point (2, 3) with ratioSize 100 lands at (200, 300).
        image.rectTransform.anchoredPosition = point * ratioSize;
        listDots.Add(image);
        
        //setup
        image.color = dotColor;
        image.rectTransform.sizeDelta = dotSize * Vector2.one;
    }
    
    protected virtual void CreateEdge(SegmentGenerator generator, Vector2 startPoint, Vector2 endPoint, Color segColor)
    {
        // In this base class all three edge lists get Normal segments with the default capacity of
        // 1; subclasses can override CreateEdge or SetupEdge.
        Segment segment = generator.GenNewSegment(SegmentGenerator.SegmentType.Normal);
        SetupEdge(segment, startPoint, endPoint, segColor);
        listEdges.Add(segment);
    }
    
    /// <summary>
    /// Both ends are scaled by ratioSize, like the dot positions. Parent, scale and rotation are
    /// reset first because segments come from a pool.
    /// </summary>
    protected virtual void SetupEdge(Segment edge, Vector2 startPoint, Vector2 endPoint, Color segColor, int capacity = 1)
    {
        //setup root
        edge.transform.SetParent(segmentRoot);
        edge.transform.localScale = Vector3.one;
        edge.transform.localRotation = Quaternion.identity;
        
        //setup stroke and color
        edge.SetupStroke(edgeStrokeSize);
        edge.SetupColor(segColor);
        
        //setup data
        edge.SetupData(startPoint * ratioSize, endPoint * ratioSize, capacity);
    }

    public virtual void FillAllEdge()
    {
        foreach (var s in listEdges)
        {
            s.Fill();
        }
    }
    
    public virtual void FillEdge(int index)
    {
        // Indices outside the list are ignored.
        if (index >= 0 && index < listEdges.Count)
        {
            listEdges[index].Fill();
        }
    }

    public virtual void ClearAllObject()
    {
        foreach (var d in listDots)
        {
            d.gameObject.SetActive(false);
        }
        listDots.Clear();

        // Objects stay parented under their roots; only their active state and these lists change.
        foreach (var s in listEdges)
        {
            s.gameObject.SetActive(false);
        }
        listEdges.Clear();
    }
}
