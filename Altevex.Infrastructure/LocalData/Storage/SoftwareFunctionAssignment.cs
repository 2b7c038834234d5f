/*
 * Database row linking one button number of a device product id to its software function.
 */
using Altevex.SharedCore.Entities;

namespace Altevex.Infrastructure.LocalData.Storage;

public class SoftwareFunctionAssignment
{
    public int Id { get; set; }
    
    public int Pid { get; set; }
    
    public int ButtonNr { get; set; }
    
    public SoftwareFunction Function { get; set; }
}
