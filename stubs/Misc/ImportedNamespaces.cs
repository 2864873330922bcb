// Stand-in for namespaces src imports but takes no type from: NiceVibrations, MasterAudio, ArabicSupport, DYP.
namespace MoreMountains.NiceVibrations
{
}

namespace DarkTonic.MasterAudio
{
}

namespace ArabicSupport
{
}

namespace DYP
{
}
