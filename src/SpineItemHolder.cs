/*
 * Holds per-item state for something tied to a Spine slot and attachment: its region, its
 * starting, target, offset and cancel positions, and its drag and removal flags. The class has no
 * behaviour of its own.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;
using Attachment = Spine.Attachment;
using Slot = Spine.Slot;

public class SpineItemHolder : MonoBehaviour {
    public GameObject holder;
    public string animationName, slotName;
    public List<SpineItemHolder> attached;
    public Slot slot;
    public string attachmentName;
    public RegionAttachment imageRegion;

    public Vector3 startingPosition;

    public Vector3 targetPosition;

    public Vector3 offset, cancelPosition;
    public bool dragging, toRemove;
    public bool includeInDropCalculations = true;
}
