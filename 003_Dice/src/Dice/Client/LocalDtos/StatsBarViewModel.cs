/*
 * Turns a StatsBarDto (header, current value, maximum and percent flag) into the text and fill
 * ratio a stats bar displays. SetData must run before any getter reads the DTO.
 */
using System;
using RentaFen;
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.LocalDtos;
using TorneVik.Common;

namespace Dice.Client.LocalDtos
{
    public class StatsBarDto
    {
        public string BarHeader = string.Empty;

        public int CurrentValue = 0;

        public int MaxValue = 0;

        public bool IsPercent = false;
    }
}

public class StatsBarViewModel : ViewModel
{
    private StatsBarDto _data = null;

    public override void SetData(System.Object data)
    {
        base.SetData(data);
        _data = (StatsBarDto)data;
        // A null payload casts to null, and the bar is hidden rather than shown empty.
        if (_data == null)
        {
            gameObject.SetActive(false);
        }
    }

    public float CurrentToMaxRatio
    {
        get
        {
            // This is float division, so 3 of 4 gives 0.75. A MaxValue of zero yields infinity or
            // NaN.
            return (float)_data.CurrentValue / (float)_data.MaxValue;
        }
    }

    public string CurrentValue
    {
        get
        {
            if (_data.IsPercent)
            {
                return string.Format("{0:p0}", CurrentToMaxRatio);
            }
            else
            {
                return string.Format("{0:n0}", _data.CurrentValue);
            }
        }
    }

    public string BarHeader
    {
        get
        {
            return _data.BarHeader;
        }
    }
}
