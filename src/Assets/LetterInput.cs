/*
 * Relays pointer drags across letter cells to the parent Wordsearch: starting a drag, entering
 * other cells and ending the drag each pass this cell's Id and world-converted position, or signal
 * completion.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LetterInput : MonoBehaviour, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Wordsearch Grid;
    public int Id;

    void Start()
    {
        // Set in Start, so this replaces any Inspector-assigned Grid.
        this.Grid = GetComponentInParent<Wordsearch>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.Grid.Drag(Camera.main.ScreenToWorldPoint(this.transform.position), this.Id);
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        this.Grid.DragFinished();
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        this.Grid.DragTo(Camera.main.ScreenToWorldPoint(this.transform.position), this.Id);
    }
}
