// Lets the DOTween and LightGame SDK stand-ins hook the engine stand-in's frame loop.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DOTween")]
[assembly: InternalsVisibleTo("LightGameSDK")]
