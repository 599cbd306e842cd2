/*
 * Drives the six controller routes end to end through the example app. The factory and the note
 * store are shared across tests, so each test tags its notes with its own GUID title and filters
 * by it. That way, notes made by other tests don't change counts or pages.
 */
using Kelpie.Abstractions.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace Kelpie.Tests
{
    /// <summary>
    /// Les six routes du contrôleur, à travers l'application d'exemple.
    /// </summary>
    public class NoteRoutesTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own client and title.
        /// </summary>
        private readonly HttpClient m_Client = factory.CreateClient();
        /// <summary>
        /// The title isolates this test's notes in the shared static store.
        /// </summary>
        private readonly string m_Title = Guid.NewGuid().ToString();

        private Task<HttpResponseMessage> Send(HttpMethod method, string route, object body)
            => m_Client.SendAsync(new HttpRequestMessage(method, "api/Kelpie/Kelpie.Example/Note/" + route)
            {
                // Les données sont lues avec les options par défaut du sérialiseur : noms tels quels.
                Content = JsonContent.Create(body, options: new JsonSerializerOptions()),
            });

        private async Task<string> Create(string title)
        {
            // The Create route returns the new id as the response text.
            var response = await Send(HttpMethod.Put, "Create", new { TypeAssemblyName = "Kelpie.Example", TypeName = "Note", Data = new { Title = title } });
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        private Task<HttpResponseMessage> Read(string id)
            => Send(HttpMethod.Post, "Read/" + id, new { TypeAssemblyName = "Kelpie.Example", TypeName = "Note" });

        /// <summary>
        /// Sends a filtered read and returns the page, failing on any non-success status.
        /// </summary>
        private async Task<PaginationContainer<Note>> Read(string? title, int pageIndex, int pageSize)
        {
            var response = await Send(HttpMethod.Post, "Read", FilterBody(new { Title = title, PageIndex = pageIndex, PageSize = pageSize }));
            response.EnsureSuccessStatusCode();
            return (await response.Content.ReadFromJsonAsync<PaginationContainer<Note>>())!;
        }

        /// <summary>
        /// The filter is typed through FilterAssemblyName and FilterTypeName; its fields are bound
        /// to NoteFilter.
        /// </summary>
        private static object FilterBody(object filter)
            => new { TypeAssemblyName = "Kelpie.Example", TypeName = "Note", FilterAssemblyName = "Kelpie.Example", FilterTypeName = "NoteFilter", Filter = filter };

        [Fact]
        public async Task CreateThenReadById()
        {
            var first = await Create(m_Title);
            var second = await Create("other " + m_Title);

            Assert.NotEqual(first, second);
            var note = await (await Read(first)).Content.ReadFromJsonAsync<Note>();
            Assert.Equal(first, note!.Id);
            Assert.Equal(m_Title, note.Title);
        }

        [Fact]
        public async Task ReadByFilterReturnsTheAskedPage()
        {
            var ids = new[] { await Create(m_Title), await Create(m_Title), await Create(m_Title) };
            await Create("other " + m_Title);

            // Three notes match; with page 1 of size 2, only the third is returned.
            var page = await Read(m_Title, 1, 2);

            Assert.Equal(3, page.TotalCount);
            var item = Assert.Single(page.Items);
            Assert.Contains(item.Id, ids);
            // The note on page 1 must not also appear on page 0, so the two pages don't overlap.
            Assert.DoesNotContain(item.Id, (await Read(m_Title, 0, 2)).Items.Select(note => note.Id));
        }

        [Fact]
        public async Task UpdateChangesTheNote()
        {
            var id = await Create(m_Title);

            var response = await Send(HttpMethod.Patch, "Update", new { TypeAssemblyName = "Kelpie.Example", TypeName = "Note", Data = new { Id = id, Title = "changed " + m_Title } });

            response.EnsureSuccessStatusCode();
            Assert.Equal("changed " + m_Title, (await (await Read(id)).Content.ReadFromJsonAsync<Note>())!.Title);
        }

        [Fact]
        public async Task DeleteByIdRemovesOnlyThatNote()
        {
            var deleted = await Create(m_Title);
            var kept = await Create(m_Title);

            var response = await Send(HttpMethod.Delete, "Delete/" + deleted, new { TypeAssemblyName = "Kelpie.Example", TypeName = "Note" });

            response.EnsureSuccessStatusCode();
            // Reading a deleted id makes NoteService throw BadRequestKelpieException, which comes
            // back as 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Read(deleted)).StatusCode);
            Assert.Equal(kept, Assert.Single((await Read(m_Title, 0, 10)).Items).Id);
        }

        [Fact]
        public async Task DeleteByFilterRemovesTheMatchingNotes()
        {
            await Create(m_Title);
            await Create(m_Title);
            var kept = await Create("other " + m_Title);

            // A filter with only Title leaves PageIndex and PageSize at 0, and deleting by filter
            // ignores paging.
            var response = await Send(HttpMethod.Delete, "Delete", FilterBody(new { Title = m_Title }));

            response.EnsureSuccessStatusCode();
            Assert.Equal(0, (await Read(m_Title, 0, 10)).TotalCount);
            // "other " + title doesn't match exactly, so that note survives.
            Assert.Equal(HttpStatusCode.OK, (await Read(kept)).StatusCode);
        }

        [Fact]
        public async Task BodyOfAnotherTypeIsRefused()
        {
            // The body names a type that differs from the route's Note, so the request is refused
            // with 400.
            var response = await Send(HttpMethod.Put, "Create", new { TypeAssemblyName = "Kelpie.Example", TypeName = "Other", Data = new { Title = m_Title } });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
    }
}
