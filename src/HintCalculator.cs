/*
 * Finds a single stroke that draws every line of a shape by depth-first search over an adjacency
 * list built from ShapeData. Each link has a weight, the number of times it may be walked, and a
 * fill, the number of times it has been walked. Plain edges get weight 1 and repeat edges weight 2
 * in both directions; arrow edges get weight 1 from x to y only. CanGoByChain replays an existing
 * chain as fills, then extends tempChain until every step is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HintCalculator : MonoBehaviour
{
    
    
    [Serializable]
    public class LinkNode
    {
        public int nextNode;
        public int weight;
        /// <summary>
        /// Times this link has been walked so far, raised and lowered as the search advances and
        /// backtracks.
        /// </summary>
        public int fill;      //use for recursion

        public LinkNode(int nextNode, int weight, int fill)
        {
            this.nextNode = nextNode;
            this.weight = weight;
            this.fill = fill;
        }

        public bool canFill
        {
            get { return fill < weight; }
        }

        public void Fill()
        {
            // Clamped to [0, weight], so over-filling or over-erasing leaves the count at the
            // limit.
            fill = Mathf.Min(fill+1, weight);
        }

        public void Erase()
        {
            fill = Mathf.Max(fill-1, 0);
        }
    }

    [Serializable]
    public class NodeData
    {
        /// <summary>
        /// Links to neighbouring dots in insertion order, which is also the order the search tries
        /// them.
        /// </summary>
        public List<LinkNode> linkNodes = new List<LinkNode>();
        /// <summary>
        /// Lines met at this dot, a double line twice and an arrow at both its ends.
        /// </summary>
        public int degree;

        public int nEdge
        {
            get { return linkNodes.Count; }
        }
        
        public void AddNextNode(int nextNodeIndex, int weight, int fill = 0)
        {
            linkNodes.Add(new LinkNode(nextNodeIndex, weight, fill));
            degree += weight;
        }
        
        public bool TryGoToNode(int nodeId)
        {
            int index = IndexOfLinkNode(nodeId);
            // Only the first link to a node is ever found, so every lookup by node id acts on that
            // link.
            if (index >= 0 && linkNodes[index].canFill)
            {
                linkNodes[index].Fill();
                return true;
            }

            return false;
        }

        public bool CanGoToNode(int nodeId)
        {
            int index = IndexOfLinkNode(nodeId);
            if (index >= 0)
            {
                return linkNodes[index].canFill;
            }

            return false;
        }

        public void FillPathToNode(int nodeId)
        {
            int index = IndexOfLinkNode(nodeId);
            if (index >= 0)
            {
                linkNodes[index].Fill();
            }
        }

        public void ErasePathToNode(int nodeId)
        {
            int index = IndexOfLinkNode(nodeId);
            if (index >= 0)
            {
                linkNodes[index].Erase();
            }
        }

        public int IndexOfLinkNode(int nodeId)
        {

            for (int i = 0; i < linkNodes.Count; i++)
            {
                if (linkNodes[i].nextNode == nodeId)
                {
                    return i;
                }
            }

            return -1;
        }

        public void ClearFill()
        {
            for (int i = 0; i < linkNodes.Count; i++)
            {
                linkNodes[i].fill = 0;
            }
        }

    }

    [SerializeField] private ShapeData shapeData;

    [SerializeField] private List<NodeData> nodeDatas = new List<NodeData>();
    private List<int> tempChain = new List<int>();
    private int nEdge;

    private bool existOddVert;

    public void SetupShape(ShapeData shapeData)
    {
        this.shapeData = shapeData;
        // Counts walk steps: one per plain or arrow edge and two per repeat edge. For example, 4
        // plain, 1 arrow and 1 repeat give 7 steps, so a full path holds 8 dots.
        nEdge    = shapeData.edges.Count + shapeData.arrowEdges.Count + shapeData.repeatEdges.Count*2;
        BuildNodeDatas();
    }


    public bool CanGoByChain(List<int> chain, out List<int> finalChain)
    {
        // Fill state is rebuilt from scratch on each call, so earlier searches leave no trace.
        ClearFill();

        tempChain = new List<int>();
        for (int i = 0; i < chain.Count-1; i++)
        {
            // Both directions are filled so an undirected line walked one way is used up from the
            // other end too. For an arrow, the reverse lookup finds no link and nothing changes.
            Fill(chain[i], chain[i+1]);
            Fill(chain[i+1], chain[i]);
            tempChain.Add(chain[i]);
        }

        if (chain.Count > 0)
        {
            tempChain.Add(chain[chain.Count-1]);

            int firstNodeOnChain = chain[0];
            // When the shape has an odd-degree dot, a stroke can only start at one, so a chain
            // starting on an even-degree dot fails at once.
            if (existOddVert && nodeDatas[firstNodeOnChain].degree % 2 == 0)
            {
                finalChain = new List<int>();
                return false;
            }
        }
        else
        {
            //In first step chain = empty, try all node
            for (int i = 0; i < nodeDatas.Count; i++)
            {
                // Start dots are tried in index order. A failed search erases all its fills on the
                // way back, so each start begins clean.
                tempChain.Add(i);
                if (TrySearchDepth())
                {
                    finalChain = tempChain;
                    return true;
                }
                tempChain.RemoveAt(tempChain.Count-1);
            }
        }

        //Due to global objects, we cannot send recursion as argument in depth search,
        //So we need to duplicate 2 lines of code follow
        bool result = TrySearchDepth();
        // The caller gets the search's own list; a later call assigns a fresh tempChain, so the
        // returned list is not reused.
        finalChain = tempChain;

        return result;
    }
    
    private bool TrySearchDepth()
    {
        if (tempChain.Count == nEdge+1)     //Because First Node doesn't go, so +1
        {
            return true;
        }
        
        int curNodeId    = tempChain[tempChain.Count-1];
        NodeData curNode = nodeDatas[curNodeId];
        for (int i = 0; i < curNode.linkNodes.Count; i++)
        {
            if (curNode.linkNodes[i].canFill)
            {
                int nextNodeId = curNode.linkNodes[i].nextNode;
                
                // Marks both ends of the line as used before recursing; the backtrack below undoes
                // them in reverse order.
                curNode.linkNodes[i].Fill();
                nodeDatas[nextNodeId].FillPathToNode(curNodeId);
                tempChain.Add(nextNodeId);
                
                if (TrySearchDepth())
                {
                    return true;
                }
                nodeDatas[nextNodeId].ErasePathToNode(curNodeId);
                curNode.linkNodes[i].Erase();
                tempChain.RemoveAt(tempChain.Count-1);
            }
        }

        return false;
    }
    
    private void Fill(int nodeId, int nextNodeId)
    {
        nodeDatas[nodeId].TryGoToNode(nextNodeId);
    }
    
    private void Erase(int nodeId, int nextNodeId)
    {
        nodeDatas[nodeId].ErasePathToNode(nextNodeId);
    }

    private void ClearFill()
    {
        foreach (var node in nodeDatas)
        {
            node.ClearFill();
        }
    }

    private void BuildNodeDatas()
    {
        nodeDatas.Clear();
        existOddVert = false;

        // One node per point, so node i matches vertex index i used in the edge lists.
        for (int i = shapeData.nPoint; i >0 ; i--)
        {
            nodeDatas.Add(new NodeData());
        }
        
        foreach (Vector2Int edge in shapeData.edges)
        {
            nodeDatas[edge.x].AddNextNode(edge.y, 1);
            nodeDatas[edge.y].AddNextNode(edge.x, 1);
        }
        
        foreach (Vector2Int edge in shapeData.repeatEdges)
        {
            nodeDatas[edge.x].AddNextNode(edge.y, 2);
            nodeDatas[edge.y].AddNextNode(edge.x, 2);
        }
        
        foreach (Vector2Int edge in shapeData.arrowEdges)
        {
            nodeDatas[edge.x].AddNextNode(edge.y, 1);
            // An arrow has a link only from x, but y still counts the arrow in its degree for the
            // parity check.
            nodeDatas[edge.y].degree++;
        }

        foreach (NodeData nodeData in nodeDatas)
        {
            // A repeat edge counts twice since it is walked twice.
            if (nodeData.degree % 2 == 1)
            {
                // Any one odd dot is enough to set the flag, so the loop stops there.
                existOddVert = true;
                break;
            }
        }
    }
}
