/*
 * Defines the shape colour identifiers and two serializable colour groups keyed by ColorType, one
 * holding Unity Color values and one holding strings. SetupName copies the enum name into the name
 * field.
 */
using UnityEngine;
using System;

public class ColorData
{
    public enum ColorType
    {
        C0_Blue,
        C1_BlueStrong,
        C2_Green,
        C3_Green_Blue,
        C4_Navi,
        C5_Orange,
        C6_Red,
        C7_Red_Orange,
        C8_Violet_Blue,
        C9_Violet_Strong,
        /// <summary>
        /// PackResourceLoader.GetShapeColor treats C10_Random as a request for a random group
        /// instead of a lookup by type.
        /// </summary>
        C10_Random
    }

    [Serializable]
    public class ShapeColorGroup
    {
        [HideInInspector] public string name;

        public ColorType type;
        public Color dotColor = Color.white;
        public Color edgeColor = Color.white;
        public Color drawEdgeColor = Color.white;


        public void SetupName()
        {
            name = type.ToString();
        }
    }

    [Serializable]
    public class ShapeColor
    {
        private string name;
        public ColorType type;
        public string dotColor;
        public string edgeColor;
        public string drawEdgeColor;

        public void SetupName()
        {
            name = type.ToString();
        }
    }
}
