/*
 * Pressing R collects this object's RectTransform and those of all its children, inactive ones
 * included, into a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestLoadChild : MonoBehaviour {

    List<RectTransform> listChild = new List<RectTransform>();

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    if(Input.GetKeyDown(KeyCode.R))
        {
            LoadChild();
        }
	}

    void LoadChild()
    {
        // Entries are appended without clearing, so the list grows again with each press.
        RectTransform[] childs = GetComponentsInChildren<RectTransform>(true);
        foreach(RectTransform rect in childs)
        {
            listChild.Add(rect);
        }
    }
}
