using UnityEngine;
using UnityEngine.UI;

// Changes the color of an image based on a key in the ColorDatabase class.
// UI elements can see the images that they need to be colored at build time
// but other colors like text or 2d colors can only be determined at runtime.
//
// Usage: 
// Attach this component to an object, then set a key value in the component.
[ExecuteInEditMode]
public class ThemeColorDatabaseAccessor : TaskOnBuild
{
    [SerializeField]
    protected Color _originalColorValue;
    [SerializeField]
    protected Color _colorValue;

    [SerializeField]
    protected ColorDatabase _activeDatabase;
    public ColorDatabase ActiveDatabase {
        get {
            if (_activeDatabase == null){
                InitDatabase();
            }
            return _activeDatabase;
        }
    }

    [SerializeField]
    protected string _colorKey = string.Empty;

    protected Graphic _graphic;

    protected ColorDatabaseEntry _colorEntry;

    /// <summary>
    /// Bakes the colour and removes this component from the asset, so no runtime lookup remains for
    /// this object.
    /// </summary>
    public override void OnBuild(){
        ForceInit();
        ForceUpdateColor();
        DestroyImmediate(this, true);
    }

    /// <summary>
    /// Only recolours in play mode, so opening a scene in the editor does not overwrite the stored
    /// graphic colour.
    /// </summary>
    [ExecuteInEditMode]
    void Awake(){
        if (Application.isPlaying){
            ForceInit();
            ForceUpdateColor();
        }
    }

    public void InitDatabase(){
        _activeDatabase = ColorDatabase.Asset;
    }

    [ContextMenu("Reset Graphic Color")]
    public override void ResetGraphicColor(){
        if (_graphic != null){
            _graphic.color = _originalColorValue;
        }
    }

    [ContextMenu("Force Update Graphic Color")]
    public override void ForceUpdateColor(){
        // Initialises lazily, so calling this before Awake or after a domain reload still finds
        // the database and graphic.
        if (_activeDatabase == null || _graphic == null){
            ForceInit();
        }

        if (_activeDatabase != null){
            _colorEntry = _activeDatabase.GetEntry(_colorKey);
            if (_graphic != null && _colorEntry != null){
                _colorValue = _colorEntry.colorValue;
                // Keeps the graphic's own alpha and takes only RGB from the table, so fades and
                // transparency set on the object survive re-theming.
                _graphic.color = new Color(_colorValue.r, _colorValue.g, _colorValue.b, _graphic.color.a);
            }
        }
    }

    public virtual void ForceInit(){
        _activeDatabase = ColorDatabase.Asset;
        if (_activeDatabase == null){
            Debug.LogWarning(this.gameObject.name + ":No active ColorDatabase found, this component will be inoperable", this);
        }

        _graphic = this.gameObject.GetComponent<Graphic>();
        if (_graphic == null){
            Debug.LogWarning(this.gameObject.name + ":There is no graphic on this ColorDatabaseAccessor, it will be inoperable", this);
            return;
        }

        // Captures the pre-theme colour for ResetGraphicColor; it is not captured when no Graphic
        // exists.
        _originalColorValue = _graphic.color;
    }

    public void SetKey(string key){
        _colorKey = key;
        ForceUpdateColor();
    }

    public string GetKey(){
        return _colorKey;
    }

    public Color GetOriginalColor(){
        return _originalColorValue;
    }

    public Color GetColorValue(){
        return _colorValue;
    }
}
