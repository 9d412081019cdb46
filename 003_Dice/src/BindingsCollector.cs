/*
 * Lazily collects the PropertyBinding and CommandBinding components on this object and its
 * children, inactive ones included.
 */
using RentaFen;
using UnityEngine;

public class BindingsCollector : MonoBehaviour
{
    private PropertyBinding[] _propertyBindings;
    public PropertyBinding[] PropertyBindings
    {
        get
        {
            // Filled on first access only, so bindings added later are not picked up.
            if (_propertyBindings == null)
            {
                _propertyBindings = GetComponentsInChildren<PropertyBinding>(true);
            }
            return _propertyBindings;
        }
    }

    private CommandBinding[] _commandBindings;
    public CommandBinding[] CommandBindings
    {
        get
        {
            if (_commandBindings == null)
            {
                _commandBindings = GetComponentsInChildren<CommandBinding>(true);
            }
            return _commandBindings;
        }
    }
}
