/*
 * Four gizmo shapes as an enum: a wire or solid sphere and a wire or solid cube.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;


namespace ExitGames.Client.GUI
{
    public enum GizmoType { WireSphere, Sphere, WireCube, Cube };
}
