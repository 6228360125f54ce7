/*
 * Hierarchical frame profiler built on one static stopwatch and a stack of named sections under an
 * implicit root. Each frame is bracketed by BeginFrame and EndFrame, with BeginSection and
 * EndSection calls nested and matched inside it; repeated names under the same parent reuse one
 * node and accumulate time and call counts. Every FrameCountForAverage frames, EndFrame turns the
 * totals into per-frame averages and resets them, and the two statistics methods format those
 * averages as a tree or as a flat list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

public static class SimpleProfiler
{
	static int m_frameCount = 0;
	
	readonly static Stopwatch m_stopwatch = new Stopwatch();
	readonly static Stack<Section> m_sections = new Stack<Section>();

	public static int FrameCountForAverage = 10;
	public static int FrameTimeMilliseconds
	{
		get; private set;
	}

	class Section
	{
		public readonly string Name;
		public long StartTicks;
		public int CallCount;
		public float TotalTime;
		
		public float AverageTotalTime;
		public float AverageSelfTime;
		public int AverageCallCount;
		
		public readonly List<Section> Children = new List<Section>();

		public Section(string name)
		{
			Name = name;
		}

		public Section FindChild(string name)
		{
			foreach (Section child in Children)
			{
				if (child.Name == name)
					return child;

				Section bc = child.FindChild(name);
				if (bc != null)
					return bc;
			}

			return null;
		}
		
		public Section GetChild(string name)
		{
			foreach( Section child in Children )
				if( child.Name == name )
					return child;

			return null;
		}
	}

	class SectionStatistics
	{
		public string Name;
		public float TotalTime;
		public int CallCount;
	}

	[Conditional("GALDAVIA_PROFILE")]
	public static void BeginSection( string sectionName )
	{
		if( m_sections.Count == 0 )
			m_sections.Push( new Section( "<Root>" ) );

		Section current = m_sections.Peek();
		Section section = current.GetChild( sectionName );

		if( section == null )
		{
			section = new Section( sectionName );
			current.Children.Add( section );
		}

		// Start ticks are relative to the last BeginFrame reset, so a section must begin and end
		// within one frame.
		section.StartTicks = m_stopwatch.ElapsedTicks;
		section.CallCount++;
		m_sections.Push( section );
	}

	[Conditional("GALDAVIA_PROFILE")]
	public static void EndSection()
	{
		Section current = m_sections.Pop();
		current.TotalTime += (float)( m_stopwatch.ElapsedTicks - current.StartTicks ) / Stopwatch.Frequency;
	}

	[Conditional("GALDAVIA_PROFILE")]
	public static void BeginFrame()
	{
		m_stopwatch.Reset();
		m_stopwatch.Start();
	}

	[Conditional("GALDAVIA_PROFILE")]
	public static void EndFrame()
	{
		m_stopwatch.Stop();
		FrameTimeMilliseconds = (int)m_stopwatch.ElapsedMilliseconds;

		m_frameCount++;
		if( m_frameCount >= FrameCountForAverage )
		{
			// Only the root is left on the stack when every section has been ended, so Peek
			// reaches the root here.
			CalculateAveragesAndClear( m_sections.Peek() );
			m_frameCount = 0;
		}
	}

	[Conditional("GALDAVIA_PROFILE")]
	public static void Clear()
	{
		m_sections.Clear();
	}

	static void CalculateAveragesAndClear( Section section )
	{
		// Integer division truncates call averages, e.g. 25 calls over 10 frames gives 2.
		section.AverageTotalTime = section.TotalTime / m_frameCount;
		section.AverageCallCount = section.CallCount / m_frameCount;
		section.AverageSelfTime = section.TotalTime;
		section.TotalTime = 0;
		section.CallCount = 0;

		for( int i = 0; i < section.Children.Count; )
		{
			Section child = section.Children[i];
			// Each child's total is subtracted before the recursive call zeroes it, which leaves
			// the parent's own time; children not called during the window are removed.
			section.AverageSelfTime -= child.TotalTime;

			if( child.CallCount == 0 )
			{
				section.Children.Remove( child );
			}
			else
			{
				CalculateAveragesAndClear( child );
				i++;
			}
		}

		// Clamped at zero before averaging so self time cannot go negative.
		section.AverageSelfTime = Math.Max( 0, section.AverageSelfTime );
		section.AverageSelfTime /= m_frameCount;
	}

	static Section GetSection( string name )
	{
		// Stack enumeration starts at the top, so the deepest open section is searched first; an
		// unknown or empty name falls back to the current top.
		foreach( Section section in m_sections )
		{
			Section child = section.FindChild( name );
			if( child != null )
				return child;
		}

		return m_sections.Peek();
	}

	public static string GetHierarchyStatistics( string name = "", int level = 0 )
	{
		StringBuilder builder = new StringBuilder();
		// Passing -1 lets the first printed section set the reference time for percentages.
		PrintSection( GetSection( name ), level, -1, builder );
		return builder.ToString();
	}

	public static string GetSectionStatistics()
	{
		Dictionary<string, SectionStatistics> sectionTimes = new Dictionary<string, SectionStatistics>();
		GetSectionStatistics( m_sections.Peek(), sectionTimes );

		List<SectionStatistics> dataList = new List<SectionStatistics>( sectionTimes.Values );
		dataList.Sort( SectionTotalTimeComparer );


		StringBuilder builder = new StringBuilder();
		foreach( SectionStatistics section in dataList )
		{
			// Percentages are relative to the largest entry after sorting and rounded to the
			// nearest whole number, e.g. 3 ms against 12 ms gives 25.
			int percent = (int)(0.5f + section.TotalTime / dataList[0].TotalTime * 100);
			builder.AppendFormat( "{0} : {1}% ({2:F2} ms), {3} call{4}\n", section.Name, percent, 1000.0f * section.TotalTime, section.CallCount, section.CallCount == 1 ? string.Empty : "s" );
		}
		
		return builder.ToString();
	}

	static int SectionTotalTimeComparer(SectionStatistics left, SectionStatistics right)
	{
		if( left.TotalTime < right.TotalTime )
			return 1;

		if( left.TotalTime > right.TotalTime )
			return -1;
		
		return 0;
	}

	static void PrintSection( Section section, int level, float totalFrameTime, StringBuilder builder )
	{
		// With level 0 the given section itself is not printed, and its children start at level 1
		// with no indentation.
		if( level > 0 )
		{
			if( totalFrameTime < 0 )
				totalFrameTime = section.AverageTotalTime;

			for( int i = 1; i < level; i++ )
				builder.Append( "    " );
			
			// Adding 0.5 before truncating rounds to the nearest percent.
			int percent = (int)( 0.5f + section.AverageTotalTime / totalFrameTime * 100 );
			builder.AppendFormat( "{0} : total {1}% ({2:F2} ms),", section.Name, percent, 1000.0f * section.AverageTotalTime );

			// Self time is shown only for sections with children, where it can differ from the
			// total.
			if( section.Children.Count > 0 )
			{
				percent = (int)( 0.5f + section.AverageSelfTime / totalFrameTime * 100 );
				builder.AppendFormat( " self {0}% ({1:F2} ms), ", percent, 1000.0f * section.AverageSelfTime );
			}
			
			builder.AppendFormat( "{0} call{1}\n", section.AverageCallCount, section.AverageCallCount == 1 ? string.Empty : "s" );
		}

		foreach( Section child in section.Children )
			PrintSection( child, level + 1, totalFrameTime, builder );
	}

	static void GetSectionStatistics( Section section, Dictionary<string,SectionStatistics> sectionTimes )
	{
		// Sections with the same name anywhere in the tree are merged into one entry by summing
		// their averages.
		if( sectionTimes.ContainsKey( section.Name ) == false )
		{
			sectionTimes.Add( section.Name, new SectionStatistics() );
			sectionTimes[section.Name].Name = section.Name;
		}

		sectionTimes[section.Name].TotalTime += section.AverageTotalTime;
		sectionTimes[section.Name].CallCount += section.AverageCallCount;
		
		foreach( Section child in section.Children )
			GetSectionStatistics( child, sectionTimes );
	}
}
