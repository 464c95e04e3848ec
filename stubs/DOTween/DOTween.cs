// Stand-in for the DOTween tweening library: src/ only imports its namespace.
namespace DG.Tweening { }
