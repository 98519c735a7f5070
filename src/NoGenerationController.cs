/*
 * Marker block with no behaviour of its own beyond BaseBlock.
 */
using UnityEngine;

public class NoGenerationController : BaseBlock {
}
