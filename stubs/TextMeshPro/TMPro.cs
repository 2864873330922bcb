// Stand-in for TextMesh Pro's TMPro namespace: src only imports it, so the namespace is all there is.
namespace TMPro
{
}
