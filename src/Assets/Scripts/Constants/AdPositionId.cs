/*
 * Holds ad slot identifiers as compile-time string constants, with one static class per mobile
 * platform. Both classes declare the same member names, so code written against one reads the
 * matching field from the other. The names cover full-screen, reward, express, native and splash
 * slots, in horizontal and vertical variants where both exist.
 */
namespace Management.Constant
{
    /// <summary>
    /// Android identifiers. Each member is a const string, so its value is copied into the code
    /// that reads it at compile time, and a change takes effect only once that code is rebuilt.
    /// </summary>
    public static class AndroidAdPositionId
    {
        public const string FULL_SCREEN_VIDEO_HORIZONTAL_CODE = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string FULL_SCREEN_VIDEO_VERTICAL_CODE   = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string EXPRESS_FULL_SCREEN_VIDEO_H_CODE  = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string EXPRESS_FULL_SCREEN_VIDEO_V_CODE  = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string REWARD_VIDEO_HORIZONTAL_CODE      = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string REWARD_VIDEO_VERTICAL_CODE        = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string EXPRESS_REWARD_VIDEO_H_CODE       = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string EXPRESS_REWARD_VIDEO_V_CODE       = "YOUR_ANDROID_VIDEO_SLOT_ID";
        /// <summary>
        /// These two native entries hold the same value as the video entries above. Each one has to
        /// be edited on its own if their slots should differ.
        /// </summary>
        public const string NATIVE_BANNER_CODE                = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string NATIVE_EXPRESS_CODE               = "YOUR_ANDROID_VIDEO_SLOT_ID";
        public const string SPLASH_CODE                       = "YOUR_ANDROID_SPLASH_SLOT_ID";
    }

    /// <summary>
    /// iOS counterpart with the same member names. Here the native banner, native express and
    /// splash entries each hold their own value.
    /// </summary>
    public static class IosAdPositionId
    {
        public const string FULL_SCREEN_VIDEO_HORIZONTAL_CODE = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string FULL_SCREEN_VIDEO_VERTICAL_CODE   = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string EXPRESS_FULL_SCREEN_VIDEO_H_CODE  = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string EXPRESS_FULL_SCREEN_VIDEO_V_CODE  = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string REWARD_VIDEO_HORIZONTAL_CODE      = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string REWARD_VIDEO_VERTICAL_CODE        = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string EXPRESS_REWARD_VIDEO_H_CODE       = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string EXPRESS_REWARD_VIDEO_V_CODE       = "YOUR_IOS_VIDEO_SLOT_ID";
        public const string NATIVE_BANNER_CODE                = "YOUR_IOS_NATIVE_BANNER_SLOT_ID";
        public const string NATIVE_EXPRESS_CODE               = "YOUR_IOS_NATIVE_EXPRESS_SLOT_ID";
        public const string SPLASH_CODE                       = "YOUR_IOS_SPLASH_SLOT_ID";
    }
}
