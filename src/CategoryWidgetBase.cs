/*
 * Gives category widgets helpers that grow NGUI widgets by adding to their local scale, move
 * widgets or transforms down, and grow a box collider downward. These are the pieces
 * CategoryWidget.Expand uses to make a row taller.
 */
using UnityEngine;

public class CategoryWidgetBase : MonoBehaviour
{
    /// <summary>
    /// The size change goes into localScale.y, so a positive value makes the widget taller.
    /// makePixelPerfect then lets NGUI snap the result.
    /// </summary>
    protected void ExpandWidget(UIWidget widget, float yExpansion, bool makePixelPerfect = false)
    {
        var widgetTransform = widget.transform;
        var scale = widgetTransform.localScale;
        scale.y += yExpansion;
        widgetTransform.localScale = scale;

        if (!makePixelPerfect)
        {
            return;
        }

        widget.MakePixelPerfect();
    }

    protected void ExpandWidgetHorizontally(UIWidget widget, float xExpansion, bool makePixelPerfect = false)
    {
        var widgetTransform = widget.transform;
        var scale = widgetTransform.localScale;
        scale.x += xExpansion;
        widgetTransform.localScale = scale;

        if (!makePixelPerfect)
        {
            return;
        }

        widget.MakePixelPerfect();
    }

    /// <summary>
    /// The value is subtracted from local y, so a positive amount moves the widget down.
    /// </summary>
    protected void MoveWidget(UIWidget widget, float yMovement, bool makePixelPerfect = false)
    {
        var transform = widget.transform;
        var pos = transform.localPosition;
        pos.y -= yMovement;
        transform.localPosition = pos;

        if (!makePixelPerfect)
        {
            return;
        }

        widget.MakePixelPerfect();
    }

    /// <summary>
    /// Snapping only happens when the transform has a PixelPerfectWrapper; otherwise only the move
    /// is applied.
    /// </summary>
    protected void MoveTransform(Transform t, float yMovement, bool makePixelPerfect = false)
    {
        var pos = t.localPosition;
        pos.y -= yMovement;
        t.localPosition = pos;

        if (!makePixelPerfect)
        {
            return;
        }

        var wrapper = t.GetComponent<PixelPerfectWrapper>();

        if (null != wrapper)
        {
            wrapper.MakePixelPerfect();
        }
    }

    /// <summary>
    /// The center moves down by half the growth, which keeps the top edge in place. For example,
    /// center 0 and size 100 grown by 30 gives size 130 and center -15, and the top stays at 50.
    /// The center is rounded to a whole unit.
    /// </summary>
    protected void ExpandBoxCollider(BoxCollider boxCollider, float yExpansion)
    {
        var size = boxCollider.size;
        size.y += yExpansion;
        boxCollider.size = size;

        var colliderCenter = boxCollider.center;
        colliderCenter.y = Mathf.Round(colliderCenter.y - (yExpansion / 2.0f));
        boxCollider.center = colliderCenter;
    }
}
