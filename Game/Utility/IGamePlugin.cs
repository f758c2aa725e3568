/*
 * Declares a three-method plugin contract whose calls each take LitJson data.
 */
using LitJson;
using UnityEngine;

namespace Utility
{
    public interface IGamePlugin
    {
        void PStart(JsonData argJd);
        void PNotify(JsonData argJd);
        void PDestory(JsonData argJd);
    }
}
