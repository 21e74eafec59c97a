/*
 * Maps speed to characteristic slot 0 and acceleration to slot 1 for every vehicle.
 */
using UnityEngine;

public class TCCharacsCalculator : CEICharacsCalculator
{
    public TCCharacsCalculator()
    {
    }

    public override void InitializeComponent()
    {
    }

    public override int GetSpeedIdx()
    {
        return 0;
    }

    public override int GetAccIdx()
    {
        return 1;
    }
}
