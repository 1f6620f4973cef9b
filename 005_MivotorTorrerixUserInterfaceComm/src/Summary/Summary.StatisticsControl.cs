using System;
using System.Windows.Forms;
using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summary
{
	/// <summary>
	/// Summary class derives from User control and provides support to select the statistics
	/// to be shown.
	/// </summary>
	public class StatisticsControl : UserControl
	{
		#region Private members

		/// <summary>
		/// Member variable to store the statistics to be displayed
		/// </summary>
		private Summaries m_Summary = Summaries.All;
		/// <summary>
		/// Field to store the statistics settings
		/// </summary>
		private static readonly string s_StatisticsSection = "Statistics";
		/// <summary>
		/// Field to store the Summaries related data
		/// </summary>
		private static readonly string s_Summaries = "Summaries";

		#endregion

		public StatisticsControl()
		{
			// This must run before Summary is assigned, because UpdateStatisticsControl uses the
			// check boxes without null checks.
			InitializeComponent();
		}

		/// <summary>
		/// Property holds the current user preference about statistics to be displayed
		/// </summary>
		public Summaries Summary
		{
			get
			{
				return m_Summary;
			}
			set
			{
				// Equal values are ignored, so assigning the current value leaves the check boxes
				// untouched.
				if (m_Summary != value)
				{
					m_Summary = value;
					// Setting Checked from code does not raise Click, so this refresh never
					// re-enters the click handlers and cannot loop.
					UpdateStatisticsControl();
				}
			}
		}

		/// <summary>
		/// Method saves the Statistics setting (user changed ) in the config file
		/// </summary>
		public bool SaveStatisticsSettings()
		{
			// The value is written under the "Statistics" section with the "Summaries" key.
			// ApplyStatisticsSetting must read the same pair.
			StatisticsSetting statisticssetting = new StatisticsSetting();

			// Get the current preference from the user
			statisticssetting.Summary = this.Summary;

			// Update the config file
			if (CmConfiguration.TryWriteUserSetting(s_StatisticsSection, s_Summaries, statisticssetting))
				return true;
			
			// The result reports whether the configuration write succeeded.
			return false;
		}

		/// <summary>
		/// Method to apply the settings of the statistics user perferences based on the earlier
		/// settings done by the user as the configuration file contains the earlier user preferences.
		/// </summary>
		public void ApplyStatisticsSetting()
		{
			// If the read fails, the assignment below passes m_Summary to itself and changes
			// nothing, so the check boxes stay as the designer set them, all checked.
			StatisticsSetting statisticssetting;

			//Check for the configuration settings from the file
			if ( CmConfiguration.TryReadUserSetting( s_StatisticsSection, s_Summaries, out statisticssetting ) == false )
			{
				//Apply the member variables as the default one as there is no configration file as yet
				this.Summary = m_Summary;
			}
			else
			{
				this.Summary = statisticssetting.Summary;
			}
		}

		#region Context menu events

		/// <summary>
		/// Method is invoked when the count check box is clicked
		/// </summary>
		private void OnNumofItems(object sender, EventArgs e)
		{
			if(m_CheckBoxNum != null)
			{
				// Click is raised after the box has toggled, so Checked already holds the new
				// state. Only the Count bit changes; the other selections are kept.
				Summary = ( ( m_CheckBoxNum.Checked ) ?
				( Summary | Summaries.Count ) :
				( Summary & ~Summaries.Count ) );

			}
		}

		/// <summary>
		/// Method is invoked when the sum check box is clicked
		/// </summary>
		private void OnSum(object sender, EventArgs e)
		{
			if(m_CheckBoxSum != null)
			{
				Summary = ( ( m_CheckBoxSum.Checked ) ?
					( Summary | Summaries.Sum ) :
					( Summary & ~Summaries.Sum ) );
			}
		}

		/// <summary>
		/// Method is invoked when Average check box is clicked
		/// </summary>
		private void OnAverage(object sender, EventArgs e)
		{
			if(m_CheckBoxAverage != null)
			{
				Summary = ( ( m_CheckBoxAverage.Checked ) ?
					( Summary | Summaries.Average ) :
					( Summary & ~Summaries.Average ) );

			}
		}

		/// <summary>
		///   Method is invoked when the RSD check box is clicked
		/// </summary>
		private void OnRelativeStandardDeviation(object sender, EventArgs e)
		{
			if(m_RelativeStandardDeviation != null)
			{
				Summary = ( ( m_RelativeStandardDeviation.Checked ) ?
					( Summary | Summaries.Rsd ) :
					( Summary & ~Summaries.Rsd ) );

			}
		}

		/// <summary>
		/// Method is invoked when the SD check box is clicked
		/// </summary>
		private void OnStandardDeviation(object sender, EventArgs e)
		{
			if(m_StandardDeviation != null)
			{
				Summary = ( ( m_StandardDeviation.Checked ) ?
					( Summary | Summaries.SD ) :
					( Summary & ~Summaries.SD ) );

			}
		}
		
		#endregion

		#region Private Methods

		/// <summary>
		/// This method accepts the combined and checkagainst Summaries and return true if 
		/// it contains the combined Summary.
		/// </summary>
		private static bool ContainsSummary( Summaries combined, Summaries checkagainst )
		{
			// This is true only when every bit of checkagainst is set. For example, with combined
			// = Count|Sum, checking Sum gives true but checking Sum|Average gives false. A zero
			// checkagainst is always contained.
			return ( ( combined & checkagainst ) == checkagainst );
		}

		/// <summary>
		/// Method will update and check the check box controls based upon the 
		/// summary.
		/// </summary>
		private void UpdateStatisticsControl()
		{
			// Each box is set from its own flag, so boxes whose flags are unchanged keep their
			// state.
			m_CheckBoxNum.Checked = ContainsSummary( Summary, Summaries.Count );
			m_CheckBoxSum.Checked = ContainsSummary( Summary, Summaries.Sum );
			m_CheckBoxAverage.Checked = ContainsSummary( Summary, Summaries.Average );
			m_RelativeStandardDeviation.Checked = ContainsSummary( Summary, Summaries.Rsd );
			m_StandardDeviation.Checked = ContainsSummary( Summary, Summaries.SD );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox m_CheckBoxAverage;
		private System.Windows.Forms.CheckBox m_CheckBoxSum;
		private System.Windows.Forms.CheckBox m_CheckBoxNum;
		private System.Windows.Forms.CheckBox m_StandardDeviation;
		private System.Windows.Forms.CheckBox m_RelativeStandardDeviation;
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatisticsControl));
			this.m_CheckBoxAverage = new System.Windows.Forms.CheckBox();
			this.m_CheckBoxSum = new System.Windows.Forms.CheckBox();
			this.m_CheckBoxNum = new System.Windows.Forms.CheckBox();
			this.m_StandardDeviation = new System.Windows.Forms.CheckBox();
			this.m_RelativeStandardDeviation = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_CheckBoxAverage
			// 
			resources.ApplyResources(this.m_CheckBoxAverage, "m_CheckBoxAverage");
			this.m_CheckBoxAverage.Checked = true;
			this.m_CheckBoxAverage.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_CheckBoxAverage.Name = "m_CheckBoxAverage";
			this.m_CheckBoxAverage.UseVisualStyleBackColor = true;
			this.m_CheckBoxAverage.Click += new System.EventHandler(this.OnAverage);
			// 
			// m_CheckBoxSum
			// 
			resources.ApplyResources(this.m_CheckBoxSum, "m_CheckBoxSum");
			this.m_CheckBoxSum.Checked = true;
			this.m_CheckBoxSum.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_CheckBoxSum.Name = "m_CheckBoxSum";
			this.m_CheckBoxSum.UseVisualStyleBackColor = true;
			this.m_CheckBoxSum.Click += new System.EventHandler(this.OnSum);
			// 
			// m_CheckBoxNum
			// 
			resources.ApplyResources(this.m_CheckBoxNum, "m_CheckBoxNum");
			this.m_CheckBoxNum.Checked = true;
			this.m_CheckBoxNum.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_CheckBoxNum.Name = "m_CheckBoxNum";
			this.m_CheckBoxNum.UseVisualStyleBackColor = true;
			this.m_CheckBoxNum.Click += new System.EventHandler(this.OnNumofItems);
			// 
			// m_StandardDeviation
			// 
			resources.ApplyResources(this.m_StandardDeviation, "m_StandardDeviation");
			this.m_StandardDeviation.Checked = true;
			this.m_StandardDeviation.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_StandardDeviation.Name = "m_StandardDeviation";
			this.m_StandardDeviation.UseVisualStyleBackColor = true;
			this.m_StandardDeviation.Click += new System.EventHandler(this.OnStandardDeviation);
			// 
			// m_RelativeStandardDeviation
			// 
			resources.ApplyResources(this.m_RelativeStandardDeviation, "m_RelativeStandardDeviation");
			this.m_RelativeStandardDeviation.Checked = true;
			this.m_RelativeStandardDeviation.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_RelativeStandardDeviation.Name = "m_RelativeStandardDeviation";
			this.m_RelativeStandardDeviation.UseVisualStyleBackColor = true;
			this.m_RelativeStandardDeviation.Click += new System.EventHandler(this.OnRelativeStandardDeviation);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_CheckBoxAverage);
			this.Controls.Add(this.m_StandardDeviation);
			this.Controls.Add(this.m_RelativeStandardDeviation);
			this.Controls.Add(this.m_CheckBoxSum);
			this.Controls.Add(this.m_CheckBoxNum);
			this.Name = "StatisticsControl";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Class is responsible for maintaining the statistics setting i.e
		/// the location of the class in a config file
		/// </summary>
		[CmDataContractAttribute]
		private class StatisticsSetting
		{
			public StatisticsSetting()
			{
			}
			/// <summary>
			/// Statistics property in the class
			/// </summary>
			public Summaries Summary
			{
				get
				{
					return m_Summary.Value;
				}
				set
				{
					if (m_Summary.Value != value)
						m_Summary.Value = value;
				}
			}
			/// <summary>
			/// Because this member is optional, a stored entry without it reads back as
			/// Summaries.All.
			/// </summary>
			[CmDataMember( MemberName = "Summary", IsRequired = false)]
			private EnumSerializationAdapter<Summaries> m_Summary = new EnumSerializationAdapter<Summaries>(Summaries.All);
		}
	}
}
