namespace TableWCFServiceReference {
    
    /// <summary>
    /// The contract under its configuration name. Mono's WCF looks the endpoint's contract name up
    /// as a type name, first in each loaded assembly by name and only then by scanning every type,
    /// which fails on an assembly whose WPF types cannot load; this type lets the lookup stop here.
    /// </summary>
    internal interface ITableWCFService : mivaVel.TableWCFServiceReference.ITableWCFService {
    }
}
