namespace Telsalin.Data.Databinding {
    //
    //  A namespace that must let go of what it holds before its AppDomain
    //  can be unloaded (AppDomainThunksImplementation.AddNamespaceToDisposeList).
    //
    public interface INamespaceDisposer {
        /// <summary>
        /// Called for every registered namespace when the AppDomain unloads.
        /// </summary>
        void DisposeOfNamespace();
    }
}
