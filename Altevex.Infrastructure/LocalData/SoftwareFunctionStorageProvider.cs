/*
 * Reads, writes and deletes button-to-function rows through an Entity Framework context that is
 * not created until first used. Each method first looks up the row matching the product id and
 * button number, then saves right away, so any change it makes is committed before its task
 * completes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Altevex.Infrastructure.LocalData.Storage;
using Altevex.AltevexApplication.Abstractions;
using ISoftwareFunctionsProvider = Altevex.SharedCore.Abstractions.ISoftwareFunctionsProvider;
using Altevex.SharedCore.Entities;

namespace Altevex.Infrastructure.LocalData;

/// <summary>
/// Persists the software function assigned to a button, keyed by device product id and button
/// number; at most one row per pair is expected. It is also the provider of the software
/// functions (ISoftwareFunctionsProvider), which has the same keying.
/// </summary>
public class SoftwareFunctionStorageProvider : ISoftwareFunctionStorageProvider, ISoftwareFunctionsProvider
{
    /// <summary>
    /// Not resolved until a method first reads _dbContext; after that the same context serves every
    /// call on this instance.
    /// </summary>
    readonly Lazy<LocalProfilesContext> lazyContext;

    private LocalProfilesContext _dbContext => lazyContext.Value;

    public SoftwareFunctionStorageProvider(Lazy<LocalProfilesContext> dbContext)
    {
        this.lazyContext = dbContext;
    }

    public async Task<SoftwareFunction?> GetSoftwareFunction(int pid, int buttonNr)
    {
        // SingleOrDefaultAsync yields null when no row matches and throws if more than one row
        // matches the pair.
        var f = await _dbContext.SoftwareFunctions.SingleOrDefaultAsync(f => f.Pid == pid && f.ButtonNr == buttonNr);

        // No stored row gives null, meaning no function is assigned.
        return f?.Function;
    }
    
    public async Task StoreSoftwareFunction(int pid, int buttonNr, SoftwareFunction softwareFunction)
    {
        var f = await _dbContext.SoftwareFunctions.SingleOrDefaultAsync(x => x.Pid == pid && x.ButtonNr == buttonNr);

        // No row yet for this pair, so insert one.
        if (f == null)
        {
            _dbContext.SoftwareFunctions.Add(new SoftwareFunctionAssignment()
            {
                Pid = pid,
                ButtonNr = buttonNr,
                Function = softwareFunction
            });

            await _dbContext.SaveChangesAsync();
            
        }
        else if (f.Function != softwareFunction)
        {
            // The row exists with a different function; an equal function causes no write at all.
            f.Function = softwareFunction;
            await _dbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// An existing assignment for the pair is overwritten rather than duplicated.
    /// </summary>
    public Task AddSoftwareFunction(int pid, int button, SoftwareFunction function) =>
        StoreSoftwareFunction(pid, button, function);

    public async Task<bool> TryRemoveSoftwareFunction(int pid, int buttonNr)
    {
        var f = await _dbContext.SoftwareFunctions.SingleOrDefaultAsync(x => x.Pid == pid && x.ButtonNr == buttonNr);

        // Returns true only when a row was found and deleted, false when there was nothing to
        // remove.
        if (f != null)
        {
            _dbContext.SoftwareFunctions.Remove(f);
            await _dbContext.SaveChangesAsync();
            
            return true;
        }

        return false;
    }
}
