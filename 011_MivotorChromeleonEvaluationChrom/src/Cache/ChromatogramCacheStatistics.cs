namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache {
  /// <summary>
  /// Provides the statistic about the effectiveness of chromatogram cache usage.
  /// </summary>
  public class ChromatogramCacheStatistics {
    /// <summary>
    /// Gets or sets the number of cache read attempts.
    /// </summary>
    public int NumberOfTries { get; set; }

    /// <summary>
    /// Gets or sets the number of attempts that failed, because the required cache data
    /// was missing.
    /// </summary>
    public int NumberOfMissingCacheData { get; set; }

    /// <summary>
    /// Gets or sets the number of attempts that failed, because the peak list associated
    /// with a chromatogram was no longer up to date.
    /// </summary>
    public int NumberOfOutdatedPeakLists { get; set; }

    /// <summary>
    /// Gets or sets the number of attempts that failed, because the filter results associated
    /// with a chromatogram were no longer up to date.
    /// </summary>
    public int NumberOfOutdatedPrimaryResults { get; set; }

    /// <summary>
    /// Gets or sets the number of attempts that failed, because the components match job results
    /// associated with a chromatogram were no longer up to date.
    /// </summary>
    public int NumberOfOutdatedComponentMatchResults { get; set; }

    /// <summary>
    /// Gets or sets the number of attempts that were successfull
    /// </summary>
    public int NumberOfHits { get; set; }

    /// <summary>
    /// Gets a summary string containing the contents of the statistics.
    /// </summary>
    public override string ToString() {
      // Hits come before tries in the text, while the format indices keep the same order as the
      // argument list.
      return string.Format(
        "cache statistics: hits={0}, tries={1}, #no-data={2}, #old lists={3}, #old results={4}, #old match results={5}",
        NumberOfHits,NumberOfTries,
        NumberOfMissingCacheData,
        NumberOfOutdatedPeakLists,
        NumberOfOutdatedPrimaryResults,
        NumberOfOutdatedComponentMatchResults);
    }
  }
}
