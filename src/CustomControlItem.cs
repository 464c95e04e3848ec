/* 
 * Item handles dragging and items parameters for control customizer
 */

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomControlItem : MonoBehaviour, IDragHandler
{
    public enum ItemAnchor
    {
        BottomLeft,
        BottomRight,
    }
    /// <summary>
    /// Chooses the edge the x ratio is measured from: the left edge for BottomLeft, the right edge
    /// for BottomRight.
    /// </summary>
    public ItemAnchor anchored;                     // anchor for item
    public RectTransform panelRectTransform;        // item rect transform
    public RectTransform canvasRectTransform;       // canvas rect transform
    private Image btnImage;                         // image component on item
    private Vector2 imageSize;                      // width and height of item
    private Vector2 defaultRatio = Vector2.zero;    // default postion to return item in case of error

    // UNITY METHODS
    void Start()
    {
        btnImage = GetComponent<Image>();
        imageSize = new Vector2(btnImage.rectTransform.rect.width, btnImage.rectTransform.rect.height);
    }

    void Update()
    {

    }

    /*
     * Inits the position base off the ratio values given or uses default values if the
     * ratios are Infinity
     */
    public void InitPosition(Vector2 ratio)
    {
        // Records the current position as the fallback before any saved ratio is applied, once,
        // so a reset does not record a dragged position.
        if (defaultRatio == Vector2.zero)
            defaultRatio = CalculateRatio();

        // return immidiately if infinity exist.. this mean that the ratio are not set
        if (ratio.x == Mathf.Infinity && ratio.y == Mathf.Infinity)
        {
            return;
        }

        // Ratios are fractions of the canvas size measured from its bottom edge, while
        // localPosition is measured from the centre, hence subtracting half. For example, height
        // 1080 and ratio.y 0.25 give 270 - 540 = -270.
        float yPostion = (ratio.y * canvasRectTransform.rect.height);
        float xPostion = (ratio.x * canvasRectTransform.rect.width);
        // YPOSITION
        float newYPosition = (yPostion - (canvasRectTransform.rect.height / 2));

        // XPOSITION
        float newXPosition = 0;
        if (anchored == ItemAnchor.BottomLeft)
        {
            newXPosition = (xPostion - (canvasRectTransform.rect.width / 2));
        }
        else
        {
            // Measured from the right edge. For example, width 1920 and ratio.x 0.1 give 960 - 192
            // = 768.
            newXPosition = ((canvasRectTransform.rect.width / 2) - xPostion);
        }

        // update position
        panelRectTransform.localPosition = new Vector3(newXPosition, newYPosition, panelRectTransform.localPosition.z);

    }

    /* 
    * Called every frame the item is being dragged
    * will check to make sure item is being clamped inside the Canvas
    * Then it converts the screen postion to local position so the canvas
    * Can be changed as needed. These changes when act. not screen changes
    */
    public void OnDrag(PointerEventData data)
    {
        if (panelRectTransform == null)
        {
            return;
        }

        // The pointer is clamped to the canvas corners before conversion, so the item's position
        // cannot be dragged outside the canvas.
        Vector2 newPosition = ClampToWindow(data);
        Vector2 localPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, newPosition, data.pressEventCamera, out localPosition))
        {
            panelRectTransform.localPosition = localPosition;
        }
    }

    /*
    * Used to clamp the position of item being dragged limit Image position to Canvas space
    */
    Vector2 ClampToWindow(PointerEventData data)
    {
        Vector2 rawPointerPosition = data.position;

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0 and 2
        // give the min and max.
        Vector3[] canvasCorners = new Vector3[4];
        canvasRectTransform.GetWorldCorners(canvasCorners);


        float clampedX = Mathf.Clamp(rawPointerPosition.x, canvasCorners[0].x, canvasCorners[2].x);
        float clampedY = Mathf.Clamp(rawPointerPosition.y, canvasCorners[0].y, canvasCorners[2].y);

        Vector2 newPosition = new Vector2(clampedX, clampedY);
        return newPosition;
    }

    /*
   * Calculates the ratio the item wrt canvas width and height. This position
   * is used when changing the size of canvas so that the item can adjust its
   * position to match the new canvas size.
   * 
   */
    public Vector2 CalculateRatio()
    {
        float yPosition = (panelRectTransform.localPosition.y + (canvasRectTransform.rect.height / 2));
        float yRatio = (yPosition / canvasRectTransform.rect.height);

        float xRatio = 0;

        if (anchored == ItemAnchor.BottomLeft)
        {
            float xPosition = (panelRectTransform.localPosition.x + (canvasRectTransform.rect.width / 2));
            xRatio = (xPosition / canvasRectTransform.rect.width);
        }
        else
        {
            float xPosition = (canvasRectTransform.rect.width / 2) - panelRectTransform.localPosition.x;
            xRatio = (xPosition / canvasRectTransform.rect.width);
        }

        return new Vector2(xRatio, yRatio);
    }

    /* 
    * Returns the default settings values incase of error
    */
    public Vector2 GetDefaultRatio()
    {
        return this.defaultRatio;
    }

}
