/*
 * Sizes GridLayoutGroup cells so the active children fill the rect exactly, recomputing in
 * LateUpdate whenever the rect's width or height changes; it runs in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dice.Client
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(GridLayoutGroup))]
    public class DynamicGrid : MonoBehaviour
    {
        #region Fields

        private RectTransform _rectTransform;
        private GridLayoutGroup _grid;
        /// <summary>
        /// Starts empty, so the first LateUpdate with a nonzero rect always computes cell sizes. A
        /// change in child count alone does not trigger a recompute.
        /// </summary>
        private Rect _previousRect;

        #endregion Fields      

        #region MonoBehaviour

        void Start () 
        {
            _rectTransform = GetComponent<RectTransform>();
            _grid = GetComponent<GridLayoutGroup>();
        }

        void LateUpdate () 
        {
            if (!Mathf.Approximately(_rectTransform.rect.width, _previousRect.width) ||
                !Mathf.Approximately(_rectTransform.rect.height, _previousRect.height))
            { 
                switch (_grid.constraint)
                {
                    case GridLayoutGroup.Constraint.FixedColumnCount:
                        // Rows equal the active child count divided by the column count, rounded
                        // up. Example: 7 children and 3 columns give 3 rows, and fewer
                        // children than columns gives 1 row.
                        _grid.cellSize = new Vector2(_rectTransform.rect.width / _grid.constraintCount, _rectTransform.rect.height / Mathf.Max(1, Mathf.CeilToInt((float)transform.ActiveChildCount() / _grid.constraintCount)));
                        break;
                    case GridLayoutGroup.Constraint.FixedRowCount:
                        // Mirror of the column case: columns equal active children divided by the
                        // row count, rounded up, with a minimum of 1. Example: 5 children in 2
                        // rows give 3 columns, so a 300-wide rect gets 100-wide cells.
                        _grid.cellSize = new Vector2(_rectTransform.rect.width / Mathf.Max(1, Mathf.CeilToInt((float)transform.ActiveChildCount() / _grid.constraintCount)), _rectTransform.rect.height / _grid.constraintCount);
                        break;
                    case GridLayoutGroup.Constraint.Flexible:
                    default:                        
                        // Flexible grids keep their cell size unchanged.
                        break;
                }

                _previousRect = _rectTransform.rect;
            }
        }
        #endregion MonoBehaviour
    }
}
