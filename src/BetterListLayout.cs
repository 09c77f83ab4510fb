using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

/// <summary>
/// Depending on object's layout screen(Portrait or Landscape) cell size is handled
/// </summary>
[RequireComponent(typeof(BetterList))]
[RequireComponent(typeof(UILayout))]
public class BetterListLayout : MonoBehaviour
{
    #region Instance variables
    /// <summary>
    /// instance of list
    /// </summary>
    public List<BetterLayout> betterLayout;
    #endregion

    #region Unity Methods
    /// <summary>
    /// Use this for initialization
    /// </summary>
    private void Start()
    {
    }
    #endregion

    #region Instance Methods
    /// <summary>
    /// Set proper aspect ratio and number of rows according to screen orientation
    /// </summary>
    /// <param name="aspect">screen height/screen width</param>
    public void OnLayoutChanged(float aspect)
    {
        Debug.Log("OnLayoutChanged : aspect = " + aspect);
        // Uses the entry whose aspect is approximately the given one; if none matches, the list
        // keeps its current settings.
        var betterLayoutItem = betterLayout.Find(x => Mathf.Approximately(x.aspect, aspect));
        if (betterLayoutItem != null)
        {
            var b = GetComponent<BetterList>();
            b.rowsCount = betterLayoutItem.rowsCount;
            b.cellSize = betterLayoutItem.cellSize;
            b.uiScale = betterLayoutItem.uiScale;
        }
    }
    #endregion

    /// <summary>
    /// Settings cell size, number of rows, column, UI scale according to screen aspect(Portrait/Landscape)
    /// </summary>
    [Serializable]
    public class BetterLayout
    {
        /// <summary>
        /// aspect: screen height/widht
        /// </summary>
        public float aspect;
        /// <summary>
        /// ui scale
        /// </summary>
        public Vector2 uiScale;
        /// <summary>
        /// number of rows to be displayed
        /// </summary>
        public int rowsCount;
        /// <summary>
        /// size of each cell
        /// </summary>
        public Vector2 cellSize;

    }
}
