/*
 * Applies two ColorDatabase colors to a button: the idle color onto its Graphic and the pressed
 * color onto the required PressedGraphicColorer. ForceInit finds the database, graphic and colorer
 * and records their current colors as originals. ForceUpdateColor then looks up both keys and
 * applies any entries it finds. OnBuild runs both steps and then removes the component, Awake runs
 * them only in play mode, and ResetGraphicColor puts the recorded originals back.
 */
using UnityEngine;
using UnityEngine.UI;
using Dice.Client;

// Changes the color of a button based on a key in the ColorDatabase class.
// UI elements can see the images that they need to be colored at build time
// but other colors like text or 2d colors can only be determined at runtime.
//
// Usage: 
// Attach this component to an object, then set the idle and pressed key values in the component.
[ExecuteInEditMode]
[RequireComponent(typeof(PressedGraphicColorer))]
public class ThemeColorDatabaseButtonAccessor : TaskOnBuild
{
    [SerializeField]
    protected Color _originalIdleColorValue;
    [SerializeField]
    protected Color _idleColorValue;
    [SerializeField]
    protected Color _originalPressedColorValue;
    [SerializeField]
    protected Color _pressedColorValue;

    [Header("Database")]
    [SerializeField]
    protected ColorDatabase _activeDatabase;

    [Header("Idle")]
    [SerializeField]
    protected string _idleColorKey = string.Empty;

    [Header("Pressed")]
    [SerializeField]
    protected string _pressedColorKey = string.Empty;

    protected Graphic _graphic;
    protected ColorDatabaseEntry _idleColorEntry;
    protected ColorDatabaseEntry _pressedColorEntry;
    protected PressedGraphicColorer _colorer;

    /// <summary>
    /// DestroyImmediate with allowDestroyingAssets set to true lets the component be removed even
    /// when it sits on an asset, leaving the applied colors in place without it.
    /// </summary>
    public override void OnBuild(){
        ForceValues();
        DestroyImmediate(this, true);
    }

    /// <summary>
    /// A missing database, graphic or colorer only logs a warning and leaves that field null.
    /// Originals are re-read on each call, so calling this after colors were applied records the
    /// themed colors as the originals.
    /// </summary>
    public virtual void ForceInit(){
        _activeDatabase = ColorDatabase.Asset;
        if (_activeDatabase == null){
            Debug.LogWarning(this.gameObject.name + " : No active ColorDatabase found, this component will be inoperable", this);
        }

        _graphic = this.gameObject.GetComponent<Graphic>();
        if (_graphic == null){
            Debug.LogWarning(this.gameObject.name + " : There is no graphic on this ThemeColorDatabaseButtonAccessor, it will be inoperable", this);
        }else{

            _originalIdleColorValue = _graphic.color;
        }

        _colorer = GetComponent<PressedGraphicColorer>();
        if (_colorer == null){
            Debug.LogWarning(this.gameObject.name + ": There is no PressedGraphicColorer on this ThemeColorDatabaseButtonAccessor, it will be inoperable", this);
        }else{
            _originalPressedColorValue = _colorer.PressedColor;
        }
    }

    [ContextMenu("Force Update Color")]
    public override void ForceUpdateColor(){
        if (_activeDatabase == null || _graphic == null){
            ForceInit();
        }

        if (_activeDatabase != null && _graphic != null){
            _idleColorEntry = _activeDatabase.GetEntry(_idleColorKey);
            if (_idleColorEntry != null){
                _idleColorValue = _idleColorEntry.colorValue;
                // Only RGB is replaced and the graphic keeps its current alpha; a key with no
                // entry leaves that color unchanged.
                _graphic.color = new Color(_idleColorValue.r, _idleColorValue.g, _idleColorValue.b, _graphic.color.a);
            }

            _pressedColorEntry = _activeDatabase.GetEntry(_pressedColorKey);
            if (_pressedColorEntry != null){
                _pressedColorValue = _pressedColorEntry.colorValue;
                // The pressed color takes its alpha from the graphic, read after the idle color
                // above was applied.
                _colorer.UpdatePressedColor(new Color(_pressedColorValue.r, _pressedColorValue.g, _pressedColorValue.b, _graphic.color.a));
            }

            Button button = GetComponent<Button>();
            // With ColorTint the Button tints its target graphic itself; switching to None stops
            // it from doing so.
            if (button != null && button.transition == Selectable.Transition.ColorTint){
                button.transition = Selectable.Transition.None;
            }
        }
    }

    public Color GetIdleColorValue(){
        return _idleColorValue;
    }

    [ContextMenu("Reset Color")]
    public override void ResetGraphicColor(){
        if (_graphic != null){
            _graphic.color = _originalIdleColorValue;
        }

        if (_colorer != null){
            _colorer.UpdatePressedColor(_originalPressedColorValue);
        }
    }

    [ExecuteInEditMode]
    void Awake(){
        if (Application.isPlaying){
            ForceValues();
        }
    }

    void ForceValues(){
        ForceInit();
        ForceUpdateColor();
    }
}
