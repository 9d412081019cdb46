using UnityEngine;

// Changes the color of a camera based on a key in the ColorDatabase class.
// UI elements can see the images that they need to be colored at build time
// but other colors like text or 2d colors can only be determined at runtime.
//
// Usage: 
// Attach this component to an object, then set a key value in the component.
[ExecuteInEditMode]
public class ThemeColorDatabaseCameraAccessor : TaskOnBuild
{
    [SerializeField]
    protected Color _originalColorValue;
    [SerializeField]
    protected Color _colorValue;

    [SerializeField]
    protected ColorDatabase _activeDatabase;

    [SerializeField]
    protected string _colorKey = string.Empty;
    protected ColorDatabaseEntry _colorEntry;

    protected Camera _camera;

    /// <summary>
    /// Bakes the background colour into the camera and removes this component.
    /// </summary>
    public override void OnBuild(){
        ForceValues();
        DestroyImmediate(this, true);
    }

    void Awake(){
        if (Application.isPlaying){
            ForceValues();
        }
    }

    void ForceValues(){
        ForceInit();
        ForceUpdateColor();
    }

    public virtual void ForceInit(){
        _activeDatabase = ColorDatabase.Asset;
        if (_activeDatabase == null){
            Debug.LogWarning(this.gameObject.name + " : No active ColorDatabase found, this component will be inoperable", this);
        }

        _camera = this.gameObject.GetComponent<Camera>();
        if (_camera == null){
            Debug.LogWarning(this.gameObject.name + " : There is no camera on this ThemeColorDatabaseCameraAccessor, it will be inoperable", this);
        }else if (_camera.clearFlags != CameraClearFlags.Color && _camera.clearFlags != CameraClearFlags.Color){
            Debug.LogWarning(this.gameObject.name + " : The camera on this ThemeColorDatabaseCameraAccessor does not clear to a color, it will be inoperable", this);
        }else{
            // The original colour is recorded only for a camera that clears to a colour.
            _originalColorValue = _camera.backgroundColor;
        }
    }

    [ContextMenu("Force Update Color")]
    public override void ForceUpdateColor(){
        if (_activeDatabase == null || _camera == null){
            ForceInit();
        }

        // Still recolours a camera that does not clear to a colour; the warning above only notes
        // that the change will not show.
        if (_activeDatabase != null && _camera != null){
            _colorEntry = _activeDatabase.GetEntry(_colorKey);

            if (_colorEntry != null){
                _colorValue = _colorEntry.colorValue;
                // Only RGB comes from the table, keeping the background's current alpha.
                _camera.backgroundColor = new Color(_colorValue.r, _colorValue.g, _colorValue.b, _camera.backgroundColor.a);
            }
        }
    }

    [ContextMenu("Reset Color")]
    public override void ResetGraphicColor(){
        if (_camera != null){
            _camera.backgroundColor = _originalColorValue;
        }
    }

    public void SetKey(string key){
        _colorKey = key;
        ForceUpdateColor();
    }

    public Color GetOriginalColor(){
        return _originalColorValue;
    }
}
