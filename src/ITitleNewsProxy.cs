using System;
using System.Collections.Generic;

/// <summary>
/// Fetches the title news from the backend; the result or the error comes as an event.
/// </summary>
public interface ITitleNewsProxy
{
    event Action<List<TitleNewsData>> Fetched;
    event Action<string> FetchFailed;

    void Fetch();
}
