/*
 * Runs a web app that serves in-memory notes through the Kelpie controllers; the tests reach it
 * under api/Kelpie/{assembly}/{type}. Each request first passes the authorization service, which
 * checks the Allow attributes on the data type, and then reaches NoteService. NoteService keeps
 * every note in one static dictionary, so all of its instances, and every request, share the same
 * notes. Ids are GUID strings, and filtered reads are ordered by Id so that page boundaries stay
 * stable.
 */
using Gallatro.Authorization.Services;
using Kelpie.Abstractions.Attributes;
using Kelpie.Abstractions.Exceptions;
using Kelpie.Abstractions.Interfaces;
using Kelpie.Abstractions.Models;
using Kelpie.AspNet.Extents;
using System.Collections.Concurrent;
using System.Security.Claims;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
// The authorization service holds no state, so one instance serves every request; Note carries all
// four Allow attributes, so each of its operations is authorized.
builder.Services.AddSingleton<IGallatroAuthorizationService, GallatroAuthorizationService>();
// The generic registration puts NoteService under the six per-operation contracts that
// ServiceCollectionExtentTests checks.
builder.Services
    .RegisterKelpieController()
    .RegisterKelpieService()
    .RegisterKelpieService<Note, NoteService, NoteFilter>();

var app = builder.Build();
app.MapControllers();
app.Run();

/// <summary>
/// Note de l'exemple, ouverte aux quatre opérations.
/// </summary>
[AllowCreate, AllowRead, AllowUpdate, AllowDelete]
public class Note : IKelpieData
{
    /// <summary>
    /// Id de la note.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Titre de la note.
    /// </summary>
    public string? Title { get; set; }
}

/// <summary>
/// Filtre des notes : un titre null répond à toutes.
/// </summary>
public class NoteFilter : PaginationFilterData
{
    /// <summary>
    /// Titre recherché.
    /// </summary>
    public string? Title { get; set; }
}

/// <summary>
/// Service des notes, gardées en mémoire.
/// </summary>
public class NoteService : IKelpieService<Note, NoteFilter>
{
    // Chaque interface a sa propre instance : les notes sont partagées entre elles.
    private static readonly ConcurrentDictionary<string, Note> s_Notes = new();

    /// <inheritdoc />
    public Task<string> Create(Note data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
    {
        // A fresh GUID replaces any Id sent by the client.
        data.Id = Guid.NewGuid().ToString();
        s_Notes[data.Id] = data;
        return Task.FromResult(data.Id);
    }

    /// <inheritdoc />
    public Task<Note> Read(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
        => Task.FromResult(s_Notes.TryGetValue(id, out var note) ? note : throw new BadRequestKelpieException($"La note {id} n'existe pas."));

    /// <inheritdoc />
    public Task<PaginationContainer<Note>> Read(NoteFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
    {
        // Dictionary order is unspecified, so sorting by Id keeps pages stable. Example: with 3
        // matching notes, PageIndex 1 and PageSize 2 skip 2 and take 2, which gives one note and
        // TotalCount 3.
        var notes = Matching(filter).OrderBy(note => note.Id).ToList();
        return Task.FromResult(new PaginationContainer<Note>
        {
            Items = notes.Skip(filter.PageIndex * filter.PageSize).Take(filter.PageSize).ToList(),
            TotalCount = notes.Count,
        });
    }

    /// <inheritdoc />
    public Task Update(Note data, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
    {
        // The indexer adds or replaces, so an Id that is not stored yet inserts a new note instead
        // of failing.
        s_Notes[data.Id!] = data;
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task Delete(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
    {
        // A missing id is ignored, so deleting the same note twice still succeeds.
        s_Notes.TryRemove(id, out _);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task Delete(NoteFilter filter, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
    {
        // ConcurrentDictionary.Values returns a copy, so removing entries inside this loop doesn't
        // disturb it.
        foreach (var note in Matching(filter))
            s_Notes.TryRemove(note.Id!, out _);
        return Task.CompletedTask;
    }

    /// <summary>
    /// A null Title matches every note; any other title must match exactly, which is an ordinal,
    /// case-sensitive comparison.
    /// </summary>
    private static IEnumerable<Note> Matching(NoteFilter filter)
        => s_Notes.Values.Where(note => filter.Title == null || note.Title == filter.Title);
}
