/*
 * Adds a point typed into two text fields to a UI line renderer, or clears all of its points.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.Examples
{
    public class TestAddingPoints : MonoBehaviour
    {
        public UILineRenderer LineRenderer;
        public  Text XValue, YValue;

        public void AddNewPoint()
        {
            // float.Parse throws a FormatException if either field is empty or not numeric.
            var newPoint = new Vector2 {x = float.Parse(XValue.text), y = float.Parse(YValue.text)};

            var points = new List<Vector2>(LineRenderer.Points);
            points.Add(newPoint);

            // A new array is assigned so that the Points setter runs.
            LineRenderer.Points = points.ToArray();
        }

        public void ClearPoints()
        {
            LineRenderer.Points = new Vector2[0];
            // Marks the graphic dirty so the now empty line is redrawn.
            LineRenderer.SetAllDirty();
        }
    }
}
