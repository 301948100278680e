/*
 * Hands out dot images and segments from pools. Any pooled object that is not active in the
 * hierarchy is reactivated and reused; otherwise a new one is instantiated from the prefab and
 * added to its pool. Segments are pooled per SegmentType, each type with its own prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SegmentGenerator : MonoBehaviour
{
    public enum SegmentType
    {
        Normal,
        Arrow,
        Repeat
    }
    
    [SerializeField]
    private Image dotPrefab;

    [SerializeField]
    private List<Image> dotPool = new List<Image>();

    [System.Serializable]
    public class SegmentPool
    {
        public SegmentType type;
        public Segment prefab;
        public List<Segment> pool = new List<Segment>();

        public Segment GenNewSegment()
        {
            foreach (var s in pool)
            {
                if (!s.gameObject.activeInHierarchy)
                {
                    s.gameObject.SetActive(true);
                    return s;
                }
            }

            // New objects are created without a parent; callers such as OneLineShape set the
            // parent and transform.
            var newSeg = Instantiate(prefab);
            pool.Add(newSeg);
                
            return newSeg;
        }
    }
    
    [SerializeField]
    private List<SegmentPool> listPools = new List<SegmentPool>();

    public Image GenNewDot()
    {
        //find dot
        foreach (var d in dotPool)
        {
            if (!d.gameObject.activeInHierarchy)
            {
                d.gameObject.SetActive(true);
                return d;
            }
        }
        
        //gen new
        var newDot = Instantiate(dotPrefab);
        dotPool.Add(newDot);
        
        return newDot;
    }

    public Segment GenNewSegment(SegmentType type)
    {
        return GetPool(type).GenNewSegment();

    }

    SegmentPool GetPool(SegmentType type)
    {
        foreach (var p in listPools)
        {
            if (p.type == type)
            {
                return p;
            }
        }

        // A type with no configured pool falls back to the first pool; an empty list throws here.
        return listPools[0];
    }
}
