using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// Tilts the target around X to 90 degrees on hover. When the pointer is not hovering, a click
/// toggles a persistent tilt instead.
/// </summary>
public class FlipUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private Transform _targetTransform; // Assign UI element
    private bool isClickedRotated = false; // Track clicked rotation state
    private bool isHovered = false; // Track hover state

    // Called when mouse enters the UI element
    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        RotateObject(90); // Rotate forward
    }

    // Called when mouse exits the UI element
    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        // Exiting always rotates back to 0, even when a click had left the element tilted.
        RotateObject(0); // Return to original rotation unless clicked
    }

    // Called when the UI element is clicked
    public void OnPointerClick(PointerEventData eventData)
    {
        // A click while hovering resets the tilt instead of toggling it. Only clicks arriving with
        // no preceding hover flip isClickedRotated.
        if (isHovered)
        {
            isHovered = false;
            RotateObject(0); // Return to original rotation
        }
        else
        {
            isClickedRotated = !isClickedRotated;
            RotateObject(isClickedRotated ? 90 : 0);
        }
    }

    // Smoothly rotate UI element using DoTween
    private void RotateObject(float angle)
    {
        if (_targetTransform == null) return;

        _targetTransform.DORotate(new Vector3(angle, 0, 0), 0.5f, RotateMode.Fast);
    }
}
