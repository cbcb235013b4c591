/*
 * Launch pad for players and physics map objects that stay in its trigger for takeOffTimer
 * seconds. Depending on springType, it either bounces itself up and back or tilts its parent and
 * returns it after a second. Either way it adds a velocity change to the occupant's rigidbody. The
 * countdown is shared by all occupants and resets after each launch and whenever a player or map
 * object leaves.
 */
using DG.Tweening;
using UnityEngine;

public class Spring : MonoBehaviour
{
    public float takeOffTimer = 1f;
    public float playerForce = 400f;
    public float mapObjectForce = 100f;
    public float xHeight = 0.5f;
    public float italicZRotation = 45f;
    public float ItalicXRotation = -45f;
    public SpringType springType;

    private float originTakeOfTimer;
    private bool isTrigger;
    private Vector3 originPos;
    private Vector3 parentOriginRotationValue;

    /// <summary>
    /// These values are stored once so the timer and the pad's height can be restored, and so tilts
    /// can keep the parent's other rotation axes.
    /// </summary>
    private void Awake()
    {
        originTakeOfTimer = takeOffTimer;
        originPos = transform.localPosition;
        parentOriginRotationValue = GameUtility.GetInspectorRotationValue(transform.parent);
    }
    private void OnTriggerStay(Collider other)
    {
        // Players are checked first, so a collider with both PlayerAPRRoot and MapObject is
        // treated as a player.
        if (other.GetComponent<PlayerAPRRoot>())
        {
            // The countdown ticks once per stay callback. With a takeOffTimer of 1, the player
            // must stay about a second before launch.
            if (takeOffTimer > 0)
            {
                takeOffTimer -= Time.deltaTime;
                return;
            }
            PlayerAPRRoot playerAPR = other.GetComponent<PlayerAPRRoot>();
            playerAPR.playerObject.GetAgent().enabled = false;

            if (springType == SpringType.Vertical)
            {
                var move = transform.DOLocalMoveY(xHeight, 0.1f);
                move.onComplete += () =>
                {
                    var moveBack = transform.DOLocalMoveY(originPos.y, 0.1f);
                    moveBack.onComplete += () =>
                    {
                        isTrigger = false;
                    };
                };
                // VelocityChange ignores mass, so a playerForce of 400 adds 400 to the player's
                // velocity along its own up axis.
                playerAPR.rb.AddForce(playerAPR.transform.up * playerForce, ForceMode.VelocityChange);
            }
            else if (springType == SpringType.ItalicX)
            {
                var rotate = transform.parent.DOLocalRotate(new Vector3(ItalicXRotation, parentOriginRotationValue.y, parentOriginRotationValue.z), 0.1f);
                rotate.onComplete += () =>
                {
                    var rotateBack = transform.parent.DOLocalRotate(new Vector3(0, parentOriginRotationValue.y, parentOriginRotationValue.z), 0.1f).SetDelay(1f);
                    rotateBack.onComplete += () =>
                    {
                        isTrigger = false;
                    };
                };
                Vector3 pushingVector = Vector3.zero;
                // The sign of the tilt picks the push direction. With ItalicXRotation -45 and the
                // parent facing (0,0,1), the vector is (0,0,-1), and a force of 400 adds a
                // velocity of (0,400,-400).
                if (ItalicXRotation > 0)
                {
                    pushingVector = transform.parent.forward;
                }
                else
                {
                    pushingVector = -transform.parent.forward;
                }
                // Y is fixed at 1 before scaling, so the upward part always equals playerForce
                // however the parent is rotated.
                playerAPR.rb.AddForce(new Vector3(pushingVector.x, 1, pushingVector.z) * playerForce, ForceMode.VelocityChange);
            }
            else if (springType == SpringType.ItalicZ)
            {
                // The Z tilt keeps the parent's stored X and Y. The return tween starts after a 1
                // second delay and sets Z back to 0.
                var rotate = transform.parent.DOLocalRotate(new Vector3(parentOriginRotationValue.x, parentOriginRotationValue.y, italicZRotation), 0.1f);
                rotate.onComplete += () =>
                {
                    var rotateBack = transform.parent.DOLocalRotate(new Vector3(parentOriginRotationValue.x, parentOriginRotationValue.y, 0), 0.1f).SetDelay(1f);
                    rotateBack.onComplete += () =>
                    {
                        isTrigger = false;
                    };
                };
                Vector3 pushingVector = Vector3.zero;
                // This push uses the pad's own right axis. A positive italicZRotation pushes
                // toward -right, otherwise toward +right.
                if (italicZRotation > 0)
                {
                    pushingVector = -transform.right;
                }
                else
                {
                    pushingVector = transform.right;
                }
                playerAPR.rb.AddForce(new Vector3(pushingVector.x, 1, pushingVector.z) * playerForce, ForceMode.VelocityChange);
            }
            isTrigger = true;
            takeOffTimer = originTakeOfTimer;
        }
        else if (other.GetComponent<MapObject>())
        {
            MapObject mo = other.GetComponent<MapObject>();

            if (takeOffTimer > 0)
            {
                takeOffTimer -= Time.deltaTime;
                return;
            }
            isTrigger = true;
            takeOffTimer = originTakeOfTimer;

            if (springType == SpringType.Vertical)
            {
                var move = transform.DOLocalMoveY(xHeight, 0.1f);
                move.onComplete += () =>
                {
                    var moveBack = transform.DOLocalMoveY(originPos.y, 0.1f).SetDelay(1f);
                    moveBack.onComplete += () =>
                    {
                        isTrigger = false;
                    };
                };
                mo.rb.AddForce(mo.transform.up * mapObjectForce, ForceMode.VelocityChange);
            }
            else if (springType == SpringType.ItalicX)
            {
                var rotate = transform.parent.DOLocalRotate(new Vector3(ItalicXRotation, parentOriginRotationValue.y, parentOriginRotationValue.z), 0.1f);
                rotate.onComplete += () =>
                {
                    var rotateBack = transform.parent.DOLocalRotate(new Vector3(0, parentOriginRotationValue.y, parentOriginRotationValue.z), 0.1f).SetDelay(1f);
                    rotateBack.onComplete += () =>
                    {
                        isTrigger = false;
                    };
                };
                // Map objects are pushed along the pad's -forward whatever the sign of
                // ItalicXRotation, using mapObjectForce instead of playerForce.
                Vector3 pushingVector = -transform.forward;
                mo.rb.AddForce(new Vector3(pushingVector.x, 1, pushingVector.z) * mapObjectForce, ForceMode.VelocityChange);
            }
            else if (springType == SpringType.ItalicZ)
            {
                var rotate = transform.parent.DOLocalRotate(new Vector3(parentOriginRotationValue.x, parentOriginRotationValue.y, italicZRotation), 0.1f);
                rotate.onComplete += () =>
                {
                    var rotateBack = transform.parent.DOLocalRotate(new Vector3(parentOriginRotationValue.x, parentOriginRotationValue.y, 0), 0.1f).SetDelay(1f);
                    rotateBack.onComplete += () =>
                    {
                        isTrigger = false;
                    };
                };
                Vector3 pushingVector = -transform.right;
                mo.rb.AddForce(new Vector3(pushingVector.x, 1, pushingVector.z) * mapObjectForce, ForceMode.VelocityChange);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving restarts the shared countdown, so an occupant who steps off and back on must
        // wait the whole takeOffTimer again.
        if (other.GetComponent<PlayerAPRRoot>() || other.GetComponent<MapObject>())
        {
            takeOffTimer = originTakeOfTimer;
        }
    }

    /// <summary>
    /// Selects the branch taken in OnTriggerStay: Vertical moves the pad itself, and the two Italic
    /// values tilt its parent.
    /// </summary>
    public enum SpringType
    {
        /// <summary>
        /// 垂直
        /// </summary>
        Vertical,
        /// <summary>
        /// 斜X
        /// </summary>
        ItalicX,
        /// <summary>
        /// 斜Z
        /// </summary>
        ItalicZ
    }
}
