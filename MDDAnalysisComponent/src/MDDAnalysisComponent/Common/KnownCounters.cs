/*
 * Names eleven counters: union cache hits and misses, three Sat counts, and per-package node
 * create and constructor counts.
 */
namespace MDDAnalysisComponent.Common
{
    public enum KnownCounters
    {
        UnionCacheHit,
        UnionCacheMiss,
        SatFire,
        SatRecFire,
        SatImage,
        EDDNodeCreate,
        MDDNodeCreate,
        EDDNodeCtor,
        MDDNodeCtor,
        MDD2KNodeCtor,
        MDD2KNodeCreate,
    }
}
