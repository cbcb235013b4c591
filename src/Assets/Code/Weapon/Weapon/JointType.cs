// Slots of the 13-joint arrays in WeaponData: base, leftUpperArm, rightUpperArm, leftForeArm, ...
public enum JointType
{
    LeftUpperArm = 1,
    LeftForeArm = 3,
}
