/*
 * Carries an alert kind and a string-keyed data dictionary; both can be replaced after
 * construction, and the dictionary is stored as passed.
 */
using UnityEngine;
using System.Collections.Generic;
using RentaFen;
using System;

public class CustomAlertPayload
{
    public enum AlertType
    {
        Default = 0,
        GiftForfeit = 1
    }

    public CustomAlertPayload(AlertType type, Dictionary<string, object> data)
    {
        Type = type;
        Data = data;
    }

    public AlertType Type
    {
        get;
        set;
    }

    public Dictionary<string, object> Data
    {
        get;
        set;
    }
}
