/*
 * Loads a sprite from a URL as a UniTask that callers await.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Rendania.Services
{
    public interface IImageService : IService
    {
        UniTask<Sprite> GetImage(string url);
    }
}
