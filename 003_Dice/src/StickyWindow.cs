using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TorneVik.Client.Services;
using Stores;

/// <summary>
/// An angular window of plus or minus alpha radians around a direction, with angles kept in the
/// range -PI to PI.
/// </summary>
public struct StickyWindow {
    private delegate bool CheckAngleDlgt(float l, float angle, float u);
    private CheckAngleDlgt checkAngle;

    float m_alpha_u;
    float m_alpha_l;

    // Define a sticky window spanning a Cartesian vector to the angle
    //  'alpha' in either direction.
    public StickyWindow(Vector2 vec, float alpha) {
        float vecAngle = vectorAngle(vec);
        m_alpha_u = vecAngle + alpha;
        m_alpha_l = vecAngle - alpha;
        // Bounds that pass PI are wrapped back into range, so the window can straddle the negative
        // x axis.
        if (m_alpha_u > Mathf.PI) {
            m_alpha_u -= Mathf.PI*2;
        }
        if (m_alpha_l < -Mathf.PI) {
            m_alpha_l += Mathf.PI*2;
        }
        // After wrapping, an upper bound below zero with a lower bound above zero means the window
        // crosses PI, so membership is tested as angle <= u or angle >= l.
        if (m_alpha_u < 0 && m_alpha_l > 0) {
            // Check inside sticky window instead of outside
            checkAngle = (l, angle, u) => angle <= u || l <= angle;
        } else {
            checkAngle = (l, angle, u) => l <= angle && angle <= u;
        }
    }

    // Function helper to find angle give Cartesian vector
    public static float vectorAngle(Vector2 vec) {
        float vecX = vec.x == -0 ? 0 : vec.x; // Convert -0 to 0
        // Atan gives -PI/2 to PI/2; for negative x it adds PI times the sign of y. Example: (-1,
        // 1) gives -PI/4 + PI = 3PI/4.
        return Mathf.Atan(vec.y / vecX) + Mathf.PI*(1-Mathf.Sign(vecX))*Mathf.Sign(vec.y)/2;
    }

    public bool VectorInWindow(Vector2 vec) {
        float vecAngle = vectorAngle(vec);
        return checkAngle(m_alpha_l, vecAngle, m_alpha_u);
    }
}
