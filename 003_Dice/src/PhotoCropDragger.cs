/*
 * Acts as one side handle of the crop square. It finds the FacebookPhotoCropper among its parents
 * at Start, forwards each drag (including the first) to CropHandleDragged with its DragPosition,
 * and forwards the drag's end to DragEnded.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PhotoCropDragger : MonoBehaviour, IDragHandler, IEndDragHandler, IEventSystemHandler, IBeginDragHandler
{
    public DragPosition position;
    private FacebookPhotoCropper _cropper;

    public enum DragPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    void Start()
    {
        _cropper = this.GetComponentInParent<FacebookPhotoCropper>();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _cropper.DragEnded(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        _cropper.CropHandleDragged(this, eventData);
    }
}
