using System;
using System.Linq;
using Utilities.random;

namespace Utilities.tools.web
{
    /// <summary>
    /// Hands count fresh random ids of len characters to onIds; the ids are made here.
    /// </summary>
    public static class RandIdGen
    {
        public static void Do(Action<string[]> onIds, int count, int len = 12) =>
            onIds(Enumerable.Range(0, count).Select(_ => RandId.G(len)).ToArray());
    }
}
