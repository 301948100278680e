/*
 * Draws one edge as a UI image stretched from startPoint to endPoint and rotated to match, and
 * counts how many times the path has used it. pathCount rises on Fill up to capacity and falls on
 * Erase. existPath tells whether another pass fits, and the image switches between idleColor and
 * fillColor. Any change of points goes through SetupByPoint, which recomputes length, angle and
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Segment : MonoBehaviour
{
    [Header("Base Settup"), SerializeField]
    protected Image mImage;
    protected RectTransform _mRectTransform;
    protected RectTransform mRectTransform
    {
        // Resolved lazily from the image, looking the image up on this object if the field is
        // unset; stays null if there is no Image.
        get
        {
            if (_mRectTransform == null)
            {
                if (mImage == null)
                {
                    mImage = gameObject.GetComponent<Image>();
                }

                if (mImage != null)
                {
                    _mRectTransform = mImage.rectTransform;
                }
            }
            
            return _mRectTransform;
        }
    }
    [SerializeField]
    protected Vector2 startPoint;
    [SerializeField]
    protected Vector2 endPoint;
    [SerializeField]
    protected Color idleColor = Color.gray;
    [SerializeField]
    protected int antiAliasSize;
    
    [SerializeField]
    protected int pathCount;
    
    [Header("data (debug)"), SerializeField]
    protected Color fillColor = Color.red;
    [SerializeField]
    protected int capacity = 1;

    public virtual void SetupColor(Color fillColor)
    {
        this.fillColor = fillColor;
    }
    
    public virtual void SetupData(Vector2 startPoint, Vector2 endPoint, int capacity = 1)
    {
        pathCount = 0;
        this.capacity = capacity;
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        mImage.color = idleColor;
        
        SetupByPoint();
    }

    public virtual void SetupStroke(float pStroke)
    {
        var sizeDelta = mRectTransform.sizeDelta;
        // antiAliasSize is added on top of the requested stroke height.
        sizeDelta.y = pStroke + antiAliasSize;
        mRectTransform.sizeDelta = sizeDelta;
    }

    public virtual bool existPath
    {
        get
        {
            // With capacity 1, one pass uses up the edge; capacity 2 allows two passes.
            return capacity > pathCount;
        }
    }
    
    public virtual void Fill()
    {
        if (existPath)
        {
            pathCount++;
            mImage.color = fillColor;
        }
    }
    
    public virtual void Erase()
    {
        pathCount = Mathf.Max(0, pathCount - 1);
        // Any erase returns to idleColor, even if passes remain; DoubleSegment overrides this.
        mImage.color = idleColor;
    }

    public virtual void SetupSegment()
    {
        SetupByPoint();
    }

    public virtual void SetupPoint(Vector2 startPoint, Vector2 endPoint)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        
        SetupByPoint();
    }
    
    public void UpdateEndPoint(Vector2 endPoint)
    {
        this.endPoint = endPoint;
        SetupByPoint();
    }

    protected void SetupByPoint()
    {
        var delta = endPoint - startPoint;
        var dis = delta.magnitude;
        
        var sizeDelta = mRectTransform.sizeDelta;
        sizeDelta.x = dis;
        mRectTransform.sizeDelta = sizeDelta;

        // A zero-length segment keeps its old rotation, which avoids a division by zero.
        if (dis > 0)
        {
            var cos = delta.x / dis;
            var deg = Mathf.Acos(cos) * Mathf.Rad2Deg;
            // Acos only gives 0 to 180 degrees, so the sign comes from delta.y: (3, 4) gives about
            // 53 degrees, and (0, -10) gives -90.
            if (delta.y < 0)
            {
                deg = - deg;
            }
            mRectTransform.localRotation = Quaternion.Euler(0, 0, deg);
        }

        mRectTransform.localPosition = startPoint;
    }

    public virtual bool CanGo(Vector2 startPoint, Vector2 endPoint)
    {
        return existPath;
    }
}
