/*
 * Names a character's body and its four arm joints, upper and lower, left and right.
 */
namespace Player
{
    public enum AprJointType
    {
        Body,
        UpperLeftArm,
        LowerLeftArm,
        UpperRightArm,
        LowerRightArm,
    }
}
