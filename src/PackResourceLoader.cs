/*
 * Persistent holder of per-pack visual resources set in the inspector: an icon sprite and colour
 * for each pack id, random background and lock sprites, and shape colour groups keyed by
 * ColorType. The static methods route to the single instance registered in Awake or found by scene
 * search. A lookup that misses falls back to the first configured entry. The setup methods fill
 * the name fields from DataManager pack names and from the colour types.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackResourceLoader : MonoBehaviour
{
    // Singleton instance
    private static PackResourceLoader _Instance;

    [SerializeField] private List<PackConfig> listPackConfig = new List<PackConfig>();

    [SerializeField] private List<Sprite> listPackBgSprites = new List<Sprite>();

    [SerializeField] private List<ColorData.ShapeColorGroup> listColor = new List<ColorData.ShapeColorGroup>();

    [SerializeField] private List<Sprite> listShapeLockSprite = new List<Sprite>();

    [System.Serializable]
    public class PackConfig
    {
        [HideInInspector]
        public string name;
        public int packId;
        public Sprite sprite;
        public Color packColor = Color.white;
    }

    public static PackResourceLoader Instance
    {
        get
        {
            // Unlike DataManager's getter, this one does no setup and gives null when no such
            // object exists.
            if (_Instance == null) {
                _Instance = FindObjectOfType<PackResourceLoader>();
            }
            return _Instance;
        }
    }
    
    private void Awake()
    {
        if (_Instance == null || _Instance == this) {
            _Instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            DestroyImmediate(gameObject);
        }
    }

    public static Color GetPackColor(int packId)
    {
        return Instance.FindPackColor(packId);
    }

    public static Sprite GetPackIconSprite(int packId)
    {
        return Instance.FindPackIconSprite(packId);
    }

    private Color FindPackColor(int packId)
    {
        var config = this.FindPackConfig(packId);
        // Blue is returned only when no configs exist at all, because FindPackConfig falls back to
        // the first config.
        return config != null ? config.packColor : Color.blue;
    }

    private Sprite FindPackIconSprite(int packId)
    {
        var config = this.FindPackConfig(packId);
        return config != null ? config.sprite : null;
    }

    private PackConfig FindPackConfig(int packId)
    {
        foreach(var pack in listPackConfig)
        {
            if (pack.packId == packId)
                return pack;
        }

        if (this.listPackConfig.Count > 0)
        {
            return this.listPackConfig[0];
        }

        return null;
    }

    public static Sprite GetRandomPackBg()
    {
        return RandomSprite(Instance.listPackBgSprites);
    }

    public static Sprite GetRandomShapeLockBg()
    {
        return RandomSprite(Instance.listShapeLockSprite);
    }

    public static ColorData.ShapeColorGroup GetShapeColor(ColorData.ColorType colorType)
    {
        var listColor = Instance.listColor;
        
        // The index is drawn before the search, so it is used both for C10_Random and when no
        // group has the requested type. An empty list throws at the final indexing.
        var colorIndex = Random.Range(0, listColor.Count);
        if (colorType != ColorData.ColorType.C10_Random)
        {
            // find config exactly correct color
            for(int i = 0;i < listColor.Count; i++)
            {
                if (colorType == listColor[i].type)
                {
                    colorIndex = i;
                    break;
                }
            }
        }
        return listColor[colorIndex];
    }

    public void SetupNameOfPackConfig()
    {
        foreach(var packConfig in this.listPackConfig)
        {
            // GetPackShortData loads no shapes, and an unknown id gets the first pack's name.
            packConfig.name = DataManager.GetPackShortData(packConfig.packId).name;
        }
    }

    public void SetupNameOfColorGroup()
    {
        foreach(var shapeColorGroup in this.listColor)
        {
            shapeColorGroup.SetupName();
        }
    }

    private static Sprite RandomSprite(List<Sprite> listSprite)
    {
        // The integer Random.Range excludes its maximum, so any index from 0 to Count - 1 can come
        // up; an empty list throws.
        var index = Random.Range(0, listSprite.Count);
        return listSprite[index];
    }
}
