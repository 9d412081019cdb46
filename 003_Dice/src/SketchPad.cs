/*
 * Draws a stroke from pointer drags on a UI rect and tracks six groups of target transforms. Each
 * frame the pointer is mapped into the world bounds of the background collider, the stroke objects
 * are moved, _renderCamera is rendered by hand, and points along the segment just dragged are
 * tested against the targets. When every target in a group has come within 0.2 units of a tested
 * point, OnTargetCellHit fires once with that group's index.
 */
using System;
using UnityEngine;
using TorneVik.Common;

public class SketchPad : MonoBehaviour {
    [SerializeField] private Camera _renderCamera;
    [SerializeField] private GameObject _background;
    [SerializeField] private GameObject _strokeStartObject;
    [SerializeField] private GameObject _strokeEndObject;
    [SerializeField] private GameObject _strokeLineObject;

    private RectTransform _rectTransform;

    [SerializeField] private Transform[] _cell1Targets;
    [SerializeField] private Transform[] _cell2Targets;
    [SerializeField] private Transform[] _cell3Targets;
    [SerializeField] private Transform[] _cell4Targets;
    [SerializeField] private Transform[] _cell5Targets;
    [SerializeField] private Transform[] _cell6Targets;
    /// <summary>
    /// Rebuilt by ResetTargets: index i holds the targets of group i+1, and _cellTargetsHit[i]
    /// holds their hit flags.
    /// </summary>
    private Transform[][] _cellTargets;
    private bool[][] _cellTargetsHit;
    /// <summary>
    /// Groups already reported, so each group fires OnTargetCellHit at most once until ResetTargets
    /// runs.
    /// </summary>
    private bool[] _targetsHit;

    /// <summary>
    /// World bounds captured once at Start; later moves of the background are not picked up.
    /// </summary>
    private Bounds _strokeArea;

    private RaycastHit _raycastHit;

    public event Action<int> OnTargetCellHit;

    private void Start() {
        _rectTransform = GetComponent<RectTransform>();

        _strokeArea = _background.GetComponent<Collider>().bounds;

        // Rendered once with the background mesh enabled, then the mesh is hidden for all later
        // renders. Reset repeats this sequence.
        _renderCamera.Render();
        _background.GetComponent<MeshRenderer>().enabled = false;

        ResetTargets();
    }

    /// <summary>
    /// Last sampled stroke position. It advances every dragged frame, so each frame draws and tests
    /// only the segment since the previous frame.
    /// </summary>
    private Vector3 _strokeStartInputPos;

    public bool IsSketching {
        get { return _strokeStartObject.activeSelf; }
    }

    public void Reset() {
        _strokeStartObject.SetActive(false);
        _strokeEndObject.SetActive(false);
        _strokeLineObject.SetActive(false);

        _background.GetComponent<MeshRenderer>().enabled = true;

        _renderCamera.Render();

        _background.GetComponent<MeshRenderer>().enabled = false;

        ResetTargets();
    }

    private void ResetTargets() {
        // A group with no targets never sets anyTargetCells, so it never completes.
        _cellTargetsHit = new bool[6][];
        _cellTargetsHit[0] = new bool[_cell1Targets.Length];
        _cellTargetsHit[1] = new bool[_cell2Targets.Length];
        _cellTargetsHit[2] = new bool[_cell3Targets.Length];
        _cellTargetsHit[3] = new bool[_cell4Targets.Length];
        _cellTargetsHit[4] = new bool[_cell5Targets.Length];
        _cellTargetsHit[5] = new bool[_cell6Targets.Length];

        _cellTargets = new Transform[6][];
        _cellTargets[0] = _cell1Targets;
        _cellTargets[1] = _cell2Targets;
        _cellTargets[2] = _cell3Targets;
        _cellTargets[3] = _cell4Targets;
        _cellTargets[4] = _cell5Targets;
        _cellTargets[5] = _cell6Targets;

        _targetsHit = new bool[6];
    }

    private void Update() {
        bool updateStroke = false;

        if (Input.GetMouseButtonDown(0)) {
            _strokeStartObject.SetActive(true);
            _strokeEndObject.SetActive(true);
            _strokeEndObject.transform.localPosition = _strokeStartObject.transform.localPosition = _strokeStartInputPos = GetInputSurfacePos(Input.mousePosition);

            // Passes whether the start marker's world x and y lie strictly between -1 and 1.
            CommonServiceFactory.GetService<ScratcherViewModel>().UpdateScratcherParticlePos(ManuallyCheckInsideRect(_strokeStartObject.transform.position));

            updateStroke = true;
        } else if (Input.GetMouseButton(0)) {
            Vector3 inputSurfacePos = GetInputSurfacePos(Input.mousePosition);
            Vector3 strokeVector = inputSurfacePos - _strokeStartInputPos;
            _strokeEndObject.transform.localPosition = inputSurfacePos;

            // Moves of 0.1 or less hide the line and skip sampling. The start position still
            // advances below, and the current point is still checked after the branch.
            if (strokeVector.magnitude > 0.1f) {
                _strokeLineObject.SetActive(true);

                _strokeLineObject.transform.localPosition = (_strokeStartInputPos + inputSurfacePos) * 0.5f;
                CommonServiceFactory.GetService<ScratcherViewModel>().UpdateScratcherParticlePos(ManuallyCheckInsideRect(_strokeEndObject.transform.position));

                // The line is centered on the segment, stretched in z to the segment's length and
                // turned so its z axis points along it.
                _strokeLineObject.transform.localScale = new Vector3(_strokeLineObject.transform.localScale.x, _strokeLineObject.transform.localScale.y, strokeVector.magnitude);
                _strokeLineObject.transform.LookAt(_strokeLineObject.transform.position + strokeVector * 100.0f);

                // The sample points lie along the segment, spaced 0.1 apart from its start.
                for (float i = 0.0f; i < strokeVector.magnitude; i += 0.1f) {
                    // Example: a segment of length 0.35 is sampled at 0, 0.1, 0.2 and 0.3; its end
                    // point is tested by the check after rendering.
                    CheckTargets(_strokeStartInputPos + strokeVector.normalized * i);
                }
            } else {
                _strokeLineObject.SetActive(false);
            }

            _strokeStartInputPos = inputSurfacePos;

            updateStroke = true;
        } else {
            // With no button held, the markers are hidden and the particle-off trigger is sent on
            // every such frame.
            _strokeStartObject.SetActive(false);
            _strokeEndObject.SetActive(false);
            CommonServiceFactory.GetService<ScratcherViewModel>().RaiseTrigger("ScratcherParticleOff");
        }


        if (updateStroke) {
            _renderCamera.Render();
            CheckTargets(_strokeStartInputPos);
        }
    }

    /// <summary>
    /// Targets within 0.2 units, inclusive, are marked. The group is scanned for completeness only
    /// when this call marks a new target, so the event fires on the call that marks the group's
    /// last one. Example: two of three were hit earlier and the third is in range now, so the event
    /// fires with i.
    /// </summary>
    private void CheckTargets(Vector3 pos) {
        for (int i = 0; i < 6; i++) {
            if (!_targetsHit[i]) {
                bool anyTargetCells = false;

                for (int j = 0; j < _cellTargets[i].Length; j++) {
                    if ((pos - _cellTargets[i][j].position).magnitude <= 0.2f) {
                        if (!_cellTargetsHit[i][j]) {
                            anyTargetCells = true;
                        }
                        _cellTargetsHit[i][j] = true;
                    }
                }

                if (anyTargetCells) {
                    bool allFilled = true;
                    for (int j = 0; j < _cellTargetsHit[i].Length; j++) {
                        if (!_cellTargetsHit[i][j]) {
                            allFilled = false;
                            break;
                        }
                    }

                    if (allFilled) {
                        _targetsHit[i] = true;
                        if (OnTargetCellHit != null) {
                            OnTargetCellHit(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts the screen point to rect-local coordinates, scales them to 0..1 assuming a centered
    /// pivot, and interpolates across the bounds at their minimum z. Example: rect width 400 and
    /// local x 100 give 0.75, three quarters of the way across. Nothing is clamped, so points
    /// outside the rect land outside the bounds.
    /// </summary>
    private Vector3 GetInputSurfacePos(Vector3 inputPos) {
        Vector2 pos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, new Vector2(inputPos.x, inputPos.y), Camera.main, out pos);

        pos.x = pos.x / _rectTransform.rect.width + 0.5f;
        pos.y = pos.y / _rectTransform.rect.height + 0.5f;

        return new Vector3(_strokeArea.min.x + (_strokeArea.max.x - _strokeArea.min.x) * pos.x, _strokeArea.min.y + (_strokeArea.max.y - _strokeArea.min.y) * pos.y, _strokeArea.min.z);
    }
    private bool ManuallyCheckInsideRect(Vector3 position) {
        if (position.x > -1f && position.x < 1f && position.y > -1f && position.y < 1f) {
            return true;
        }
        return false;
    }
}
