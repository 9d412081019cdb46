/*
 * Variant of ThemeColorDatabaseAccessor that colors a TextMeshProUGUI text instead of a generic
 * Graphic, using the color stored under its key in the shared ColorDatabase. It overrides
 * initialization, update and reset to work on its own _text reference, so the base _graphic field
 * stays unset.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
[RequireComponent(typeof(TextMeshProUGUI))]
public class ThemeColorDatabaseAccessorTMP : ThemeColorDatabaseAccessor
{
    private TextMeshProUGUI _text;

    [ContextMenu("Reset Graphic Color")]
    public override void ResetGraphicColor(){
        if (_text != null){
            _text.color = _originalColorValue;
        }
    }

    [ContextMenu("Force Update Graphic Color")]
    public override void ForceUpdateColor(){
        if (_activeDatabase == null || _text == null){
            ForceInit();
        }

        if (_activeDatabase != null){
            _colorEntry = _activeDatabase.GetEntry(_colorKey);
            if (_text != null && _colorEntry != null){
                _colorValue = _colorEntry.colorValue;
                // Keeps the text's current alpha; only RGB comes from the database entry.
                _text.color = new Color(_colorValue.r, _colorValue.g, _colorValue.b, _text.color.a);
            }
        }
    }

    public override void ForceInit(){
        _activeDatabase = ColorDatabase.Asset;
        if (_activeDatabase == null){
            Debug.LogWarning(this.gameObject.name + ":No active ColorDatabase found, this component will be inoperable", this);
        }

        _text = this.gameObject.GetComponent<TextMeshProUGUI>();
        if (_text == null){
            Debug.LogWarning(this.gameObject.name + ":There is no TMP text UGUi on this ColorDatabaseAccessor, it will be inoperable", this);
            return;
        }

        // Recorded on every ForceInit, so ResetGraphicColor restores whatever color the text had
        // at that call.
        _originalColorValue = _text.color;
    }
}
