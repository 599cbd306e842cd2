/*
 * Builds KelpieService directly from a service provider and checks how it picks a handler. A
 * per-operation contract such as IKelpieRead<Note> wins over the whole IKelpieService<Note>.
 * Operations without any handler throw NotSupportedException.
 */
using Gallatro.Authorization.Services;
using Kelpie.Abstractions.Interfaces;
using Kelpie.AspNet.Implementations;
using Microsoft.Extensions.DependencyInjection;
using System.Security.Claims;

namespace Kelpie.Tests
{
    public class KelpieServiceTests
    {
        /// <summary>
        /// Returns its own class name as the Title, so a test can tell which handler served the
        /// read.
        /// </summary>
        private class NoteReader : IKelpieRead<Note>
        {
            public Task<Note> Read(string id, ClaimsPrincipal? claimsPrincipal = null, CancellationToken cancellationToken = default)
                => Task.FromResult(new Note { Id = id, Title = nameof(NoteReader) });
        }

        private static KelpieService Build(Action<IServiceCollection> register)
        {
            var services = new ServiceCollection();
            register(services);
            // Authorization is real here, so these tests only pass for types that allow the
            // operation, as Note does.
            return new KelpieService(services.BuildServiceProvider(), new GallatroAuthorizationService());
        }

        [Fact]
        public async Task OperationHandlerComesBeforeTheTypeService()
        {
            var kelpieService = Build(services => services
                .AddTransient<IKelpieService<Note>, NoteService>()
                .AddTransient<IKelpieRead<Note>, NoteReader>());

            // Both registrations can read a Note, and NoteReader answers.
            Assert.Equal(nameof(NoteReader), (await kelpieService.Read<Note>("1")).Title);
            var id = await kelpieService.Create(new Note { Title = "served by NoteService" });
            // A new NoteService finds the note because the notes live in a static dictionary.
            Assert.Equal(id, (await new NoteService().Read(id)).Id);
        }

        [Fact]
        public async Task WithoutAnyHandlerTheOperationIsNotSupported()
        {
            var kelpieService = Build(_ => { });

            // Note allows Create, so the exception comes from the missing handler and not from
            // authorization.
            await Assert.ThrowsAsync<NotSupportedException>(() => kelpieService.Create(new Note()));
            await Assert.ThrowsAsync<NotSupportedException>(() => kelpieService.Read<Note, NoteFilter>(new NoteFilter()));
        }
    }
}
