using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// Works out how many sample blocks fit into a number of free tray positions, or how many
	/// positions a given number of blocks needs. Only samples with an empty Position count. Header,
	/// footer and the leading main bracket are fixed overhead, and the Unknown-category samples
	/// form one repeated block.
	/// </summary>
	internal class ProcedureLayoutCalculations
	{
		private readonly IProcedure m_Procedure;
		private int m_AvailablePositions;
		private readonly bool m_IgnoreAppendMode;

		private int m_NumberSampleBlocksMax;
		private readonly int m_MaxSamplesPerBracket;
		private readonly int m_MaxBrackets;

		private int m_NumberOfPossibleSampleBlocks;
		private int m_RequiredSamplerPositions;
		private bool m_NumberOfPossibleSampleBlocksRequested;

		public ProcedureLayoutCalculations(IProcedure procedure, bool ignoreAppendMode)
		{
			m_Procedure = procedure;
			m_IgnoreAppendMode = ignoreAppendMode;
			m_MaxSamplesPerBracket = m_Procedure.SequenceDefinition.Layout.MaxSamplesPerBracket;
			m_MaxBrackets = m_Procedure.SequenceDefinition.Layout.MaxBrackets;
		}

		/// <summary>
		/// The upper bound is MaxSamplesPerBracket * MaxBrackets, e.g. 10 per bracket and 5
		/// brackets allow at most 50 blocks. availablePositions is stored here because
		/// DoLayoutCalculations reduces it by the fixed overhead.
		/// </summary>
		public int GetNumberOfPossibleSampleBlocks(int availablePositions)
		{
			m_AvailablePositions = availablePositions;
			m_NumberOfPossibleSampleBlocksRequested = true;
			m_NumberSampleBlocksMax = m_MaxSamplesPerBracket * m_MaxBrackets;

			DoLayoutCalculations();

			return m_NumberOfPossibleSampleBlocks;
		}

		/// <summary>
		/// Counts positions for exactly sampleBlocks blocks. The fit check in the loop is skipped
		/// because the block count was not requested.
		/// </summary>
		public int GetRequiredSamplerPositions(int sampleBlocks)
		{
			m_NumberOfPossibleSampleBlocksRequested = false;
			m_NumberSampleBlocksMax = sampleBlocks;

			DoLayoutCalculations();

			return m_RequiredSamplerPositions;
		}

		/// <summary>
		/// In append mode, unless told to ignore it, the sequence's IncludeHeaderBlock flag decides
		/// whether header samples are placed again.
		/// </summary>
		private int GetHeaderBlockSampleCount()
		{
			// Check if Append mode is selected in the sequence definition. Since this setting can always be changed in the sequence editor
			// during append mode, we need to consider it here as well
			bool includeHeaderBlock = true;
			if (m_IgnoreAppendMode == false && m_Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
			{
				includeHeaderBlock = m_Procedure.SequenceDefinition.SingleInjection.IncludeHeaderBlock;
			}

			if (includeHeaderBlock == true)
			{
                return m_Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.Position == string.Empty && smp.Category.Value == SampleCategory.SequenceHeader.ToString()).Count();
            }

			return 0;
		}

		private int GetFooterBlockSampleCount()
		{
			// Check if Append mode is selected in the sequence definition. Since this setting can always be changed in the sequence editor
			// during append mode, we need to consider it here as well
			bool includeHeaderBlock = true;
			if (m_IgnoreAppendMode == false && m_Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
			{
				includeHeaderBlock = m_Procedure.SequenceDefinition.SingleInjection.IncludeHeaderBlock;
			}

			if (includeHeaderBlock == true)
			{
                return m_Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.Position == string.Empty && string.Equals(smp.Category.Value, SampleCategory.SequenceFooter.ToString(), StringComparison.InvariantCultureIgnoreCase)).Count();
            }

			return 0;
		}

		private int GetBracketBlockSampleCount()
		{
			// Check if Append mode is selected in the sequence definition. Since this setting can always be changed in the sequence editor
			// during append mode, we need to consider it here as well
			bool includeBracketBlock = true;
			if (m_IgnoreAppendMode == false && m_Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
			{
				includeBracketBlock = m_Procedure.SequenceDefinition.SingleInjection.IncludeBracketBlock;
			}

			if (includeBracketBlock == true)
			{
                return m_Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.Position == string.Empty && string.Equals(smp.Category.Value, SampleCategory.Bracket.ToString(), StringComparison.InvariantCultureIgnoreCase)).Count();
            }

			return 0;
		}

		/// <summary>
		/// Returns one count per alternating bracket, matched by category "Bracket" plus its number
		/// starting at 1. The list is empty when brackets are excluded or none are configured.
		/// </summary>
		private IList<int> GetAlternatingBracketBlocksSampleCount()
		{
			// Check if Append mode is selected in the sequence definition. Since this setting can always be changed in the sequence editor
			// during append mode, we need to consider it here as well
			bool includeBracketBlock = true;
			if (m_IgnoreAppendMode == false && m_Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
			{
				includeBracketBlock = m_Procedure.SequenceDefinition.SingleInjection.IncludeBracketBlock;
			}

			int numberOfAlternatingBrackets = 0;
			if (includeBracketBlock == true)
			{
				numberOfAlternatingBrackets = m_Procedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets;
			}

			IList<int> sampleslCount = new List<int>();
			for (int currentNumber = 1; currentNumber <= numberOfAlternatingBrackets; currentNumber++)
			{
				sampleslCount.Add(m_Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.Position == string.Empty && string.Equals(smp.Category.Value, SampleCategory.Bracket.ToString() + currentNumber.ToString(), StringComparison.InvariantCultureIgnoreCase)).Count());
			}

			return sampleslCount;
		}

		/// <summary>
		/// Walks block by block and inserts a bracket after every MaxSamplesPerBracket-th block.
		/// The first bracket is the main bracket, then each alternating bracket in turn, then main
		/// again. With alternating [3,4], the brackets run main, 3, 4, main, 3, ...
		/// MaxSamplesPerBracket must be non-zero once the loop runs, or the modulo throws.
		/// </summary>
		private void DoSampleLayoutCalculations(int sampleBlockSampleCount, int bracketBlockSampleCount, IList<int> alternatingBracketSampleCount)
		{
			#region Calculate the possible and necessary sample block counts

			int requiredSampleBlockPositions = 0;
			int j = 0;
			bool previousBlockWasBracket = true;
            bool isLastSampleBlock = false;

            // Init currentBracketSampleCount with bracketBlockSampleCount not with 0.
            // during validation, when there is no samples in the tray, no sample layout gets calculated.    
            int currentBracketSampleCount = bracketBlockSampleCount; 

			// All blocks are assumed to fit until the loop meets one that does not.
			m_NumberOfPossibleSampleBlocks = m_NumberSampleBlocksMax;

			int bracketsListCount = alternatingBracketSampleCount.Count;

			// requiredSampleBlockPositions counts only blocks and their brackets. It is compared
			// with m_AvailablePositions, which no longer includes the fixed overhead.
			for (int i3 = 1; i3 <= m_NumberSampleBlocksMax; i3++)
			{
				m_RequiredSamplerPositions += sampleBlockSampleCount;
				requiredSampleBlockPositions += sampleBlockSampleCount;

				// Check for the next bracket
				if (i3 % m_MaxSamplesPerBracket == 0)
				{
					isLastSampleBlock = true;
					if (previousBlockWasBracket == true
                        || bracketsListCount == 0)
                    {
                        // there is either no main bracket configured at all, or alternating main brackets/control bracket pattern is not configured
                        m_RequiredSamplerPositions += bracketBlockSampleCount;
						requiredSampleBlockPositions += bracketBlockSampleCount;
						previousBlockWasBracket = false;
                        // we do not calculate the possible count of main bracket with this (alternating) condition,
                        // because if the alternating brackets composition does not contain a main bracket,
                        // they would never match throughout the whole execution.
                        currentBracketSampleCount = bracketsListCount == 0 ? bracketBlockSampleCount : (alternatingBracketSampleCount[j]);
                    }
                    else
                    {
						m_RequiredSamplerPositions += alternatingBracketSampleCount[j];
						requiredSampleBlockPositions += alternatingBracketSampleCount[j];

						j++;
						if (j > bracketsListCount - 1)
						{
							j = 0;
							previousBlockWasBracket = true;
							currentBracketSampleCount = bracketBlockSampleCount;
						}
						else
						{
							currentBracketSampleCount = alternatingBracketSampleCount[j];
						}
                    }
                }
                else
                {
                    isLastSampleBlock = false;
                }

				// The sample collection ends with a bracket so we have to check:
				// - if the current number of sample positions already is greater than the available positions
				// - if we have all available sample positions for the current sample block with sample and bracket is filled
				// if yes, then a number calculation is required, then we can stop these calculations, 
				// because the count is no longer correct when we continue with positions
                int requiredSampleBlockWithBracketPositions = isLastSampleBlock == true ? requiredSampleBlockPositions : requiredSampleBlockPositions + currentBracketSampleCount;
                if (m_NumberOfPossibleSampleBlocksRequested == true && requiredSampleBlockWithBracketPositions > m_AvailablePositions)
                {
                    // The current block does not fit, so the previous count is the result.
                    m_NumberOfPossibleSampleBlocks = i3 - 1;
                    return;
                }
            }

			// we went through the whole loop without reaching the max possible sample block count
			// we need to check again if we are at the last sample of a block - then the currentBracketCount is also not
			// relevant, otherwise it is and needs to be added to the required positions.
			if (isLastSampleBlock == false)
			{
				m_RequiredSamplerPositions += currentBracketSampleCount;
				requiredSampleBlockPositions += currentBracketSampleCount;
			}

			// and ask again if we have been at the available positions at some point
            int requiredSampleBlockWithBracketPosition = requiredSampleBlockPositions;
            if (m_NumberOfPossibleSampleBlocksRequested == true && requiredSampleBlockWithBracketPosition > m_AvailablePositions)
            {
                m_NumberOfPossibleSampleBlocks = m_NumberSampleBlocksMax - 1;
            }

            #endregion
        }

		/// <summary>
		/// Both results are reset here, because the loop only adds to m_RequiredSamplerPositions.
		/// m_AvailablePositions is reduced in place, so it must be set afresh before each count
		/// request.
		/// </summary>
		private void DoLayoutCalculations()
		{
			m_RequiredSamplerPositions = 0;
			m_NumberOfPossibleSampleBlocks = 0;

			#region Calculate the required sampler positions independent to the sample block count

			// Header
			int headerBlockSamplesCount = GetHeaderBlockSampleCount();
			m_RequiredSamplerPositions += headerBlockSamplesCount;
			m_AvailablePositions -= headerBlockSamplesCount;

			// Footer
			int footerBlockSampleCount = GetFooterBlockSampleCount();
			m_AvailablePositions -= footerBlockSampleCount;
			m_RequiredSamplerPositions += footerBlockSampleCount;

			// Bracket
			int bracketBlockSampleCount = GetBracketBlockSampleCount();
			// Only the leading main bracket depends on this flag. bracketBlockSampleCount is still
			// used between blocks either way.
			if (m_Procedure.SequenceDefinition.Layout.UseBracketAfterSequenceHeader == true)
			{
				m_AvailablePositions -= bracketBlockSampleCount;
				m_RequiredSamplerPositions += bracketBlockSampleCount;
			}

			#endregion

			#region Calculate the possible and necessary sample block count
			int sampleBlockSampleCount = m_Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.Position == string.Empty && smp.Category.Value == SampleCategory.Unknown.ToString()).Count();
			IList<int> alternatingBracketBlockSampleCount = GetAlternatingBracketBlocksSampleCount();

			// We now do the special calculations
			DoSampleLayoutCalculations(sampleBlockSampleCount, bracketBlockSampleCount, alternatingBracketBlockSampleCount);

			// check if even the first sample block is too large for the available sample tray positions
			// and set value to 0 if so.
			if (sampleBlockSampleCount > m_AvailablePositions)
			{
				m_NumberOfPossibleSampleBlocks = 0;
			}

			#endregion
		}
	}
}
