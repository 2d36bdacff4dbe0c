/*
 * Lets the player pull clothing and accessories off a Spine character on the main screen, drag
 * them, and either discard them or have them spring back. Start adds box colliders sized to parts
 * of the character. Which colliders it adds depends on whether the object is the face or the body
 * animation. On a mouse press, Update finds which of those colliders hold the click and calls
 * CreateSpineItemHolder, which builds a draggable sprite child cut from the slot's atlas region.
 * OnMouseDrag moves the holder children with the cursor, and OnMouseUp fades out holders dropped
 * beside the character or springs the rest back; iTween then calls
 * RemoveSpriteAfterRemovingClothes or RemoveSprite to restore the slot and destroy the holder. The
 * holders' dragging flag stops Update from starting new holders mid-drag, and toRemove keeps a
 * holder that is already leaving from being handled twice.
 */
using System;
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SpineCharacterInteractions : MonoBehaviour
{
    private Spine.SkeletonBounds bounds = new Spine.SkeletonBounds();

    /// <summary>
    /// Found in Start on the same object; its name, FaceAnimation or BodyAnimation, picks the
    /// collider set used everywhere below.
    /// </summary>
    private SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Added in Start; only the set matching the object's name is created, the others stay null,
    /// and Update compares overlap results against them by reference.
    /// </summary>
    private BoxCollider2D boxColliderHeadGear;
    private BoxCollider2D boxColliderFaceAcc;
    private BoxCollider2D boxColliderNeckAcc;
    private BoxCollider2D boxColliderWaistAcc;
    private BoxCollider2D boxColliderFootGear;
    private BoxCollider2D boxColliderUpper;
    private BoxCollider2D boxColliderLower;
    private RegionAttachment leftPupilImageRegion;
    private RegionAttachment rightPupilImageRegion;
    private float x, y, xOriginal, yOriginal;
    /// <summary>
    /// Screen position of the last left-button press, recorded by Update.
    /// </summary>
    private float xMouse, yMouse;
    /// <summary>
    /// World point of the last press; only its x and y feed the 2D overlap tests.
    /// </summary>
    private Vector3 wp;
    // Use this for initialization
    void Start ()
    {
        // The name checks below assume this component is present.
        skeletonAnimation = GetComponent<SkeletonAnimation>();

        // If the object already has any BoxCollider2D, nothing is added and these fields stay
        // null, so no click in Update can match them.
        if (skeletonAnimation.name.Equals("FaceAnimation") && gameObject.GetComponent<BoxCollider2D>() == null)
        {
            boxColliderHeadGear = gameObject.AddComponent<BoxCollider2D>();
            boxColliderFaceAcc = gameObject.AddComponent<BoxCollider2D>();

            boxColliderHeadGear.size = new Vector2(6f, 3f);
            // Centers are local to the object; head gear spans y 5.5 to 8.5 and the face accessory
            // 2.6 to 5.4, so the two boxes don't overlap and a point lies in at most one.
            boxColliderHeadGear.center = new Vector2(0f, 7f);

            boxColliderFaceAcc.size = new Vector2(3.5f, 2.8f);
            boxColliderFaceAcc.center = new Vector2(0f, 4f);

        }
        else if (skeletonAnimation.name.Equals("BodyAnimation") && gameObject.GetComponent<BoxCollider2D>() == null)
        {
            boxColliderNeckAcc = gameObject.AddComponent<BoxCollider2D>();
            boxColliderWaistAcc = gameObject.AddComponent<BoxCollider2D>();
            boxColliderFootGear = gameObject.AddComponent<BoxCollider2D>();
            boxColliderUpper = gameObject.AddComponent<BoxCollider2D>();
            boxColliderLower = gameObject.AddComponent<BoxCollider2D>();

            // In local y, neck (0.6 to 2.4) and waist (-1.675 to -0.325) lie mostly inside upper
            // (-1.61 to 2.39), and foot (-7.91 to -5.41) overlaps lower (-7.24 to -1.76); Update
            // settles these overlaps by the order of its checks.
            boxColliderNeckAcc.size = new Vector2(5f, 1.8f);
            boxColliderNeckAcc.center = new Vector2(0f, 1.5f);

            boxColliderWaistAcc.size = new Vector2(3.14f, 1.35f);
            boxColliderWaistAcc.center = new Vector2(0f, -1f);

            boxColliderFootGear.size = new Vector2(3.5f, 2.5f);
            boxColliderFootGear.center = new Vector2(0f, -6.66f);

            boxColliderUpper.size = new Vector2(5f, 4f);
            boxColliderUpper.center = new Vector2(0f, 0.39f);

            boxColliderLower.size = new Vector2(3.5f, 5.48f);
            boxColliderLower.center = new Vector2(0f, -4.5f);
        }
    }

    /// <summary>
    /// Creates SpineItemHolders for the clicked slots.
    /// </summary>
    private void Update()
    {
        // Clicks are handled only while the scene named MainScreen is loaded.
        if (!Application.loadedLevelName.Equals("MainScreen"))
        {
            return;
        }

        x = Input.mousePosition.x;
        y = Input.mousePosition.y;

        // A press while any holder child is being dragged must not create new holders.
        bool dragging = false;
        foreach (Transform child in transform)
        {
            SpineItemHolder sih = child.GetComponent<SpineItemHolder>();
            if (sih != null && sih.dragging)
            {
                dragging = true;
                break;
            }
        }

        if (!dragging)
        {
            // Only the frame the left button goes down starts creation; holding it does nothing
            // here.
            if (Input.GetMouseButtonDown(0))
            {
                xMouse = x;
                yMouse = y;

                wp = Camera.main.ScreenToWorldPoint (Input.mousePosition);

                Vector2 touchPos = new Vector2(wp.x, wp.y);

                if (skeletonAnimation.name.Equals("FaceAnimation"))
                {
                    // OverlapPoint yields one collider, compared by reference with this object's
                    // own boxes.
                    if (boxColliderHeadGear == Physics2D.OverlapPoint(touchPos))
                    {
                        CreateSpineItemHolder(transform, "head_gear", skeletonAnimation);
                    }
                    else if (boxColliderFaceAcc == Physics2D.OverlapPoint(touchPos))
                    {
                        CreateSpineItemHolder(transform, "face_acc", skeletonAnimation);
                    }
                }
                else if (skeletonAnimation.name.Equals("BodyAnimation"))
                {
                    // OverlapPointAll lists every collider at the point, so the overlapping body
                    // boxes can be tested together.
                    List<Collider2D> clickedColliders = new List<Collider2D>(Physics2D.OverlapPointAll(touchPos));
                    if (clickedColliders.Count > 0)
                    {
                        if (clickedColliders.Contains(boxColliderUpper))
                        {
                            // Upper clothes are taken only if the click isn't also on an occupied
                            // neck or waist accessory; an empty accessory slot lets the click fall
                            // through to the clothes.
                            if (!clickedColliders.Contains(boxColliderNeckAcc) || (skeletonAnimation.skeleton.FindSlot("neck_acc").Attachment == null))
                            {
                                if (!clickedColliders.Contains(boxColliderWaistAcc) || (skeletonAnimation.skeleton.FindSlot("waist_acc").Attachment == null))
                                {
                                    {
                                        Slot slot = skeletonAnimation.skeleton.FindSlot("upper_clothes");
                                        // A basic attachment is the default outfit and is not
                                        // picked up; the slot must hold an attachment for this
                                        // check.
                                        if (slot.Attachment.Name.Contains("basic"))
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            // The top and both sleeves become separate holders;
                                            // the sleeves get sorting order -1 so they draw behind
                                            // the top in the DragDrop layer.
                                            SpineItemHolder spineItemHolder = 
                                                CreateSpineItemHolder(transform, "upper_clothes", skeletonAnimation);
                                            SpineItemHolder sleeveLeft = CreateSpineItemHolder(transform, "left_sleeve", skeletonAnimation, null, -1);
                                            SpineItemHolder sleeveRight = CreateSpineItemHolder(transform, "right_sleeve", skeletonAnimation, null, -1);

                                            // An empty sleeve slot gives no holder; the set is
                                            // linked only when both sleeves exist.
                                            if (sleeveLeft && sleeveRight)
                                            {
                                                // Each holder lists the other two, so dropping any
                                                // of them off the character removes the whole set in
                                                // OnMouseUp.
                                                spineItemHolder.attached = new List<SpineItemHolder>() { sleeveLeft, sleeveRight };
                                                sleeveLeft.attached = new List<SpineItemHolder>() { spineItemHolder, sleeveRight };
                                                sleeveRight.attached = new List<SpineItemHolder>() { spineItemHolder, sleeveLeft };
                                            }
                                            // Returning keeps the same click from also reaching
                                            // the lower-clothes and accessory checks below.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        // Reached when the top wasn't taken; lower clothes win unless the foot box
                        // also holds the point, since the two boxes overlap near the feet.
                        if (clickedColliders.Contains(boxColliderLower) && !clickedColliders.Contains(boxColliderFootGear))
                        {
                            {
                                Slot slot = skeletonAnimation.skeleton.FindSlot("lower_clothes");
                                if (slot.Attachment.Name.Contains("basic"))
                                {
                                    return;
                                }
                                else
                                {
                                    CreateSpineItemHolder(transform, "lower_clothes", skeletonAnimation);
                                }
                            }
                        }
                        else if (clickedColliders.Contains(boxColliderNeckAcc))
                        {
                            // Reached for a neck-box click that didn't take lower clothes, usually
                            // because an occupied neck accessory blocked the top branch; an empty
                            // slot yields no holder.
                            CreateSpineItemHolder(transform, "neck_acc", skeletonAnimation);
                        }
                        else if (clickedColliders.Contains(boxColliderWaistAcc))
                        {
                            // Same as the neck case, for a click blocked from the top by an
                            // occupied waist accessory.
                            CreateSpineItemHolder(transform, "waist_acc", skeletonAnimation);
                        }
                        else if (clickedColliders.Contains(boxColliderFootGear))
                        {
                            // Both shoe slots are picked up together; an empty or already held
                            // slot gets no holder, and then the pair is left unlinked.
                            SpineItemHolder leftShoe = CreateSpineItemHolder(transform, "left_shoe", skeletonAnimation);
                            SpineItemHolder rightShoe = CreateSpineItemHolder(transform, "right_shoe", skeletonAnimation);
                            if (leftShoe && rightShoe)
                            {
                                // Mutual links make a drop of either shoe remove both.
                                leftShoe.attached = new List<SpineItemHolder>() { rightShoe };
                                rightShoe.attached = new List<SpineItemHolder>() { leftShoe };
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the world-space center of a region attachment as currently posed. It takes the four
    /// corner vertices, converts them to screen space and builds a box from the bottom-left x and
    /// top-left y. It then maps the box's center back to world space at screen depth 8.
    /// </summary>
    public static Vector3 ComputeImageOffset (
        SkeletonAnimation skeletonAnimation
        , Slot slot
        , RegionAttachment imageRegion
        )
    {
        // Get boundaries of the image.
        
        float[] tempVertices = new float[8];
        // The origin is the skeleton's position plus the parent transform's world position, so
        // transform.parent must exist; the eight floats are x and y pairs for four corners.
        imageRegion.ComputeWorldVertices(skeletonAnimation.skeleton.x
                                         + skeletonAnimation.transform.parent.transform.position.x
                                         , skeletonAnimation.skeleton.y
                                         + skeletonAnimation.transform.parent.transform.position.y
                                         , slot.bone
                                         , tempVertices);
        
        Vector3 wpBottomLeft = Camera.main.WorldToScreenPoint(new Vector3(tempVertices[0], tempVertices[1])); // bottom left;
        
        Vector3 wpTopLeft = Camera.main.WorldToScreenPoint(new Vector3(tempVertices[2], tempVertices[3])); // top left;
        
        Vector3 wpTopRight = Camera.main.WorldToScreenPoint(new Vector3(tempVertices[4], tempVertices[5])); // top right;
        
        Vector3 wpRight = Camera.main.WorldToScreenPoint(new Vector3(tempVertices[6], tempVertices[7])); // bot right;
        
        
        // When you flip something, boundaries of the image changes.
        //([0], [1]), ([2], [3]), ([4], [5]), ([6], [7])
        float height = (wpTopRight.y - wpRight.y);
        // E.g. bottom-left at screen (100, 50), bottom-right at (160, 50), top-left and top-right
        // y 130 give width 60 and height 80, so the center is (130, 90); a mirrored region gives a
        // negative width, yet x + width / 2 is still the midpoint.
        float width = (wpRight.x - wpBottomLeft.x);
        
        float x = wpBottomLeft.x;
        float y = wpTopLeft.y;
        
        // A z of 8 is the distance from the camera at which the screen point is placed in world
        // space.
        return Camera.main.ScreenToWorldPoint(new Vector3(x + width / 2, y - height / 2, 8));
    }

    /// <summary>
    /// Creates the spine item holder.
    /// </summary>
    /// <returns>The spine item holder.</returns>
    /// <param name="transform">Transform.</param>
    /// <param name="slotName">Slot name.</param>
    /// <param name="skeletonAnimation">Skeleton animation.</param>
    public static SpineItemHolder CreateSpineItemHolder(
        Transform transform 
        , string slotName
        , SkeletonAnimation skeletonAnimation
        , RegionAttachment imageRegion = null
        , int sortingOrder = 0
        )
    {
        // The result is used without a null check, so slotName must name a slot in the skeleton.
        Slot slot = skeletonAnimation.skeleton.FindSlot(slotName);
        // A region passed in selects the second positioning branch below, which also sets
        // targetPosition, and turns on the sleeve and shoe adjustments further down; every call in
        // Update leaves it null.
        bool includeSortingOrder = imageRegion != null;
        // With nothing to copy, no holder is made; callers test for null before linking holders.
        if (imageRegion == null && slot.Attachment == null)
        {
            return null;
        }

        // Only one holder per slot and animation name may exist under this transform; a repeat
        // click on the same item returns null.
        foreach (Transform child in transform)
        {
            SpineItemHolder sih = child.GetComponent<SpineItemHolder>();
            if (sih != null)
            {
                if (sih.slotName.Equals(slotName) && sih.animationName.Equals(skeletonAnimation.name))
                {
                    return null;
                }
            }
        }

        // Create a holder.
        GameObject holder = new GameObject(slotName);
        SpineItemHolder spineItemHolder = holder.AddComponent<SpineItemHolder>();
        spineItemHolder.holder = holder;
        // The attachment name at pick-up time is kept so RemoveSprite can set it back after the
        // slot is switched to basic clothes.
        spineItemHolder.attachmentName = slot.Attachment != null ? slot.Attachment.Name : null;

        // Set the parent of the holder to transform.
        holder.transform.parent = transform;

        Vector3 position = holder.transform.position;
        // The holder is still at the world origin apart from this z; the screen depth wp below
        // comes from this position before the holder moves to startingPosition.
        position.z = -2f;
        holder.transform.position = position;

        if (imageRegion == null)
        {
            // The cast gives null for attachments that aren't RegionAttachment.
            imageRegion = slot.Attachment as RegionAttachment;

            // Clothes and sleeves are passed to ChangeItemAttachment with a basic clothes name,
            // while every other slot plays a pick sound and has its region alpha set to 0, which
            // the removal callbacks set back to 1.
            if (slotName.Equals("upper_clothes"))
            {
                // change to basic clothes
                MainScreenManager.Instance.ChangeItemAttachment("basic clothes/upper_unisex");
            }
            else if (slotName.Equals("lower_clothes"))
            {
                // change to basic clothes
                MainScreenManager.Instance.ChangeItemAttachment("basic clothes/lower_unisex");
            }
            else if (slotName.Equals("left_sleeve"))
            {
                // change to basic clothes
                MainScreenManager.Instance.ChangeItemAttachment("basic clothes/sleeves_left_unisex");
            }
            else if (slotName.Equals("right_sleeve"))
            {
                // change to basic clothes
                MainScreenManager.Instance.ChangeItemAttachment("basic clothes/sleeves_right_unisex");
            }
            else 
            {
                SoundManager.Instance.PlayRandomSoundEffect(SoundManager.Instance.sfxChooseItem);
                            
                // Disable the image in the skeleton. only if it doesn't have any alternative cloth
                imageRegion.A = 0;
            }

            // The holder appears at the region's world center and springs back there if kept.
            spineItemHolder.startingPosition = ComputeImageOffset(skeletonAnimation, slot, imageRegion);
        }
        else
        {
            // Here startingPosition is the center relative to the parent transform, while
            // targetPosition keeps the absolute center.
            spineItemHolder.startingPosition = 
                ComputeImageOffset(skeletonAnimation, slot, imageRegion) - transform.position;
            spineItemHolder.targetPosition = 
                ComputeImageOffset(skeletonAnimation, slot, imageRegion);
        }

        // The region's RendererObject must be an AtlasRegion whose page renderer object is a
        // Material; its main texture is what the sprite is cut from.
        AtlasRegion imageAtlasRegion = imageRegion.RendererObject as AtlasRegion;
        Material imageMaterial = (Material) imageAtlasRegion.page.rendererObject;

        // uvs 0-1 and 4-5 are opposite corners, scaled by page size into pixels; e.g. uvs (0.25,
        // 0.5) and (0.5, 0.75) on a 1024 by 1024 page give a rect at (256, 512) sized 256 by 256.
        Rect rect = new Rect(
            imageRegion.uvs[0] * imageAtlasRegion.page.width
            , imageRegion.uvs[1] * imageAtlasRegion.page.height
            , (imageRegion.uvs[4] - imageRegion.uvs[0]) * imageAtlasRegion.page.width
            , (imageRegion.uvs[5] - imageRegion.uvs[1]) * imageAtlasRegion.page.height
            );
        
        
        // Sleeves pivot at their bottom edge and other sprites at their center, which is why
        // sleeve positions are shifted down by half the sprite height below.
        Sprite sprite = Sprite.Create(imageMaterial.mainTexture as Texture2D, rect, 
                                      new Vector2(.5f, slotName.EndsWith("sleeve") ? 0f : .5f));
        SpriteRenderer spriteRenderer = holder.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;

        spriteRenderer.sortingLayerName = "DragDrop";
        // Zero keeps the renderer's default order; Update passes -1 for sleeves.
        if (sortingOrder != 0)
        {
            spriteRenderer.sortingOrder = sortingOrder;
        }

        
        // A negative ScaleX means the region is mirrored in the skeleton, so the holder is
        // mirrored on x; regions packed rotated in the atlas are turned 90 degrees when mirrored
        // and 270 otherwise.
        if (imageRegion.ScaleX < 0f)
        {
            if (imageAtlasRegion.rotate)
            {
                holder.transform.Rotate(new Vector3(0, 0, 90));
            }
            holder.transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (imageAtlasRegion.rotate)
        {
            holder.transform.Rotate(new Vector3(0, 0, 270));
        }
        
        // Depth for the mouse-to-world conversions below comes from the holder's position before
        // it moves.
        Vector3 wp = Camera.main.WorldToScreenPoint(holder.transform.position);
        holder.transform.position = spineItemHolder.startingPosition;
        
        spineItemHolder.imageRegion = imageRegion;        
        // offset runs from the cursor's world point to the holder; OnMouseDrag adds it to the
        // cursor each frame, so the sprite keeps its grab distance instead of snapping its pivot
        // to the cursor.
        spineItemHolder.offset = holder.transform.position - 
            Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, wp.z));
        spineItemHolder.animationName = skeletonAnimation.name;
        spineItemHolder.slotName = slotName;
        spineItemHolder.slot = slot;

        // Sleeves are moved down by half their height for the bottom pivot and turned to follow
        // their bone. They are also excluded from drop checks, so only the linked top decides
        // whether they are removed or sent back.
        if (slotName.EndsWith("sleeve"))
        {            
            Vector3 position1 = holder.transform.position;
            Vector3 position2 = new Vector3(position1.x, position1.y - sprite.bounds.size.y / 2, position1.z);

            if (includeSortingOrder)
            {
                Vector3 tp = spineItemHolder.targetPosition;
                Vector3 tp2 = new Vector3(tp.x, tp.y - sprite.bounds.size.y / 2, tp.z);
                spineItemHolder.targetPosition = tp2;
            }

            if (slotName.Equals("left_sleeve"))
            {
                // E.g. a bone rotation of 10 gives 195 degrees here and -175 for the right sleeve.
                holder.transform.rotation = Quaternion.Euler(new Vector3(0, 0, slot.Bone.Rotation + 185));
            }
            else if (slotName.Equals("right_sleeve"))
            {
                holder.transform.rotation = Quaternion.Euler(new Vector3(0, 0, slot.Bone.Rotation - 185));
                if (includeSortingOrder)
                {
                    Vector3 localScale = holder.transform.localScale;
                    // On the region-supplied path the right sleeve is mirrored at double size.
                    holder.transform.localScale = new Vector3(-2f, 2f, localScale.z);
                }
            }

            holder.transform.position = position2;
            spineItemHolder.includeInDropCalculations = false;

            spineItemHolder.startingPosition = position2;
            // Recomputed because startingPosition just moved.
            spineItemHolder.offset = spineItemHolder.startingPosition - 
                Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, wp.z));
        }

        // On the region-supplied path the right shoe is mirrored at double size like the right
        // sleeve.
        if (includeSortingOrder && slotName.EndsWith("shoe"))
        {
            if (slotName.Equals("right_shoe"))
            {
                Vector3 localScale = holder.transform.localScale;
                holder.transform.localScale = new Vector3(-2f, 2f, localScale.z);
            }
            spineItemHolder.offset = spineItemHolder.startingPosition - 
                Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, wp.z));
        }

        // With a region supplied, these offsets replace the ones set above: sleeves and shoes
        // measure from targetPosition with z forced to -2, other slots from the parent transform.
        if (includeSortingOrder)
        {
            if (slotName.EndsWith("sleeve") || slotName.EndsWith("shoe"))
            {
                spineItemHolder.offset = spineItemHolder.targetPosition - 
                    Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, wp.z));
                spineItemHolder.offset = new Vector3(spineItemHolder.offset.x, spineItemHolder.offset.y, -2);
            }
            else
            {
                spineItemHolder.offset = transform.position - 
                    Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, wp.z));
            }
        }

        return spineItemHolder;
    }

    /// <summary>
    /// Unity calls this while the mouse drags on this object's collider. Every holder child not
    /// being removed follows the cursor plus its own offset, so linked pieces move together.
    /// Setting dragging blocks new holders in Update until OnMouseUp clears it.
    /// </summary>
    void OnMouseDrag()
    {
        foreach (Transform child in transform)
        {
            SpineItemHolder sih = child.GetComponent<SpineItemHolder>();
            if (sih != null && !sih.toRemove)
            {
                // The child's own screen depth is reused for the cursor so the conversion keeps
                // the child's distance from the camera.
                Vector3 screenSpace = Camera.main.WorldToScreenPoint(child.position);
                Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
                Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + sih.offset;
                child.position = curPosition;

                sih.dragging = true;                
            }
        }
    }

    /// <summary>
    /// Raises the mouse up event.
    /// </summary>
    void OnMouseUp()
    {
        // First pass: decides removal for each droppable holder from where the cursor plus offset
        // would place it.
        foreach (Transform child in transform)
        {
            SpineItemHolder sih = child.GetComponent<SpineItemHolder>();
            if (sih != null)
            {
                // Cleared for every holder, even ones skipped below.
                sih.dragging = false;
                if (sih.toRemove)
                {
                    continue;
                }
                if (!sih.includeInDropCalculations)
                {
                    continue;
                }
                
                Vector3 screenSpace = Camera.main.WorldToScreenPoint(child.position); 
                Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
                Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + sih.offset;
                
                // skeletonXMin and skeletonXMax are the left and right edges of the skeleton
                // renderer bounds, so the test below means "dropped left of or right of the
                // character".
                float skeletonXMin = skeletonAnimation.renderer.bounds.min.x;
                float skeletonXMax = skeletonAnimation.renderer.bounds.max.x;

                // E.g. with renderer bounds from -3 to 3, a drop at x 4.2 removes the item while x
                // 1 keeps it.
                if (curPosition.x > skeletonXMax || curPosition.x < skeletonXMin)
                {
                    // Remove dragged item                    
                    sih.toRemove = true;

                    // Fades to alpha 0 over 0.6 seconds; iTween then calls
                    // RemoveSpriteAfterRemovingClothes on this object with the holder.
                    iTween.FadeTo(child.gameObject, iTween.Hash(
                        "alpha", 0.0f,
                        "time", 0.6f,
                        "oncompletetarget", gameObject,
                        "oncomplete", "RemoveSpriteAfterRemovingClothes",
                        "oncompleteparams", child.gameObject,
                        "easetype", iTween.EaseType.easeOutCubic));

                    // Non-basic attachments are cleared from the slot and basic ones stay; the
                    // slot must still hold an attachment here.
                    if (!sih.slot.Attachment.Name.Contains("basic"))
                    {
                        sih.slot.Attachment = null;
                    }

                    // Called after each slot change, including once per linked holder.
                    GameManager.Instance.spineCharacterClothes.RefreshClothes();

                    // Linked holders fade and are cleared together; marking them toRemove keeps
                    // both their own turn in this pass and the second pass from handling them
                    // again.
                    if (sih.attached != null)
                    {
                        foreach (SpineItemHolder attached in sih.attached)
                        {
                            attached.toRemove = true;

                            iTween.FadeTo(attached.gameObject, iTween.Hash(
                                "alpha", 0.0f,
                                "time", 0.6f,
                                "oncompletetarget", gameObject,
                                "oncomplete", "RemoveSpriteAfterRemovingClothes",
                                "oncompleteparams", attached.gameObject,
                                "easetype", iTween.EaseType.easeOutCubic));

                            // A linked slot may already be empty, hence the null check.
                            if (attached.slot.Attachment != null && !attached.slot.Attachment.Name.Contains("basic"))
                            {
                                attached.slot.Attachment = null;
                            }

                            GameManager.Instance.spineCharacterClothes.RefreshClothes();
                        }
                    }
                }
            }
        }

        // iterate each accessory sprite again but this time for moving them back to their original position
        foreach (Transform child in transform)
        {
            SpineItemHolder sih = child.GetComponent<SpineItemHolder>();
            if (sih != null)
            {
                sih.dragging = false;
                if (sih.toRemove)
                {
                    continue;
                }
                if (!sih.includeInDropCalculations)
                {
                    continue;
                }
                
                Vector3 screenSpace = Camera.main.WorldToScreenPoint(child.position); 
                Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
                Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + sih.offset;
                
                float skeletonXMin = skeletonAnimation.renderer.bounds.min.x;
                float skeletonXMax = skeletonAnimation.renderer.bounds.max.x;
                
                // Any position the first pass kept satisfies this, so
                // every remaining item slides back to startingPosition and is put back on the
                // character by RemoveSprite.
                if (curPosition.x < skeletonXMax || curPosition.x > skeletonXMin)
                {
                    // Marks the holder so no later pass or drag moves it during its 0.5-second
                    // spring back.
                    sih.toRemove = true;

                    // iTween calls RemoveSprite on this object when the move ends.
                    iTween.MoveTo(child.gameObject, iTween.Hash(
                        "position", sih.startingPosition,
                        "time", 0.5f,
                        "oncompletetarget", gameObject,
                        "oncomplete", "RemoveSprite",
                        "oncompleteparams", child.gameObject,
                        "easetype", iTween.EaseType.spring));

                    // Linked holders, including sleeves skipped by the drop checks, spring back to
                    // their own starting positions.
                    if (sih.attached != null)
                    {
                        foreach (SpineItemHolder attached in sih.attached)
                        {
                            attached.toRemove = true;
                            
                            iTween.MoveTo(attached.gameObject, iTween.Hash(
                                "position", attached.startingPosition,
                                "time", 0.5f,
                                "oncompletetarget", gameObject,
                                "oncomplete", "RemoveSprite",
                                "oncompleteparams", attached.gameObject,
                                "easetype", iTween.EaseType.spring));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// iTween completion callback for a fade-out. It sets the picked region's alpha back to 1 and
    /// destroys the holder at once; an object without a SpineItemHolder is left alone.
    /// </summary>
    void RemoveSpriteAfterRemovingClothes(object param)
    {
        GameObject holder = (GameObject)param;
        
        SpineItemHolder sih = holder.GetComponent<SpineItemHolder>();
        if (sih != null)
        {
            sih.imageRegion.A = 1f;
            DestroyImmediate(holder);
        }
    }

    /// <summary>
    /// iTween completion callback for a return. If the slot now shows a basic attachment, the name
    /// saved at pick-up is set back on the slot; otherwise the region hidden with alpha 0 is made
    /// visible again. Either way the holder is destroyed.
    /// </summary>
    void RemoveSprite(object param)
    {
        GameObject holder = (GameObject)param;

        SpineItemHolder sih = holder.GetComponent<SpineItemHolder>();
        if (sih != null)
        {
            if (sih.imageRegion != null)
            {
                if(sih.slot.Attachment.Name.Contains("basic"))
                {
                    skeletonAnimation.skeleton.SetAttachment(sih.slotName, sih.attachmentName);
                }
                else
                {
                    sih.imageRegion.A = 1f;
                }
            }
            DestroyImmediate(holder);
        }
    }
}
