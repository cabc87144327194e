// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): the
// rows of the workbook's tables, one class a table, one property a column (named as the stand-in's
// workbook file names the row's attributes; times in seconds, volumes in millilitres).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>An injection of a sample.</summary>
    public class cfs_inj_data
    {
        public int sam_no { get; set; }
        public int sam_inj_no { get; set; }
        public string sam_name { get; set; }
        public string sam_id { get; set; }
        public GlobalSampleType sam_type { get; set; }
        public string std_id { get; set; }
        public string bot_id { get; set; }
        public double inj_vol { get; set; }
        public AcquisitionState acq_status { get; set; }
        public double dilution_factor { get; set; }
        public string mth_id { get; set; }
        public string calib_mth_id { get; set; }
        public string integ_mth_id { get; set; }
    }

    /// <summary>The acquisition state of an injection, per channel.</summary>
    public class cfs_injst_data
    {
        public int sam_no { get; set; }
        public int sam_inj_no { get; set; }
        public AcquisitionState acq_status { get; set; }
        /// <summary>One digit a channel; 1 where the channel's acquisition was rejected.</summary>
        public string chan_acq_status { get; set; }
    }

    /// <summary>The sample's values (the sample table's row), for the injection now read.</summary>
    public class cfs_vsam_data
    {
        public int sam_inj_no { get; set; }
        public string sam_id { get; set; }
        public double sup1 { get; set; }
        public double sup2 { get; set; }
        public double sup3 { get; set; }
        public double sup4 { get; set; }
        public double sup5 { get; set; }
        public string sut1 { get; set; }
        public string sut2 { get; set; }
        public string sut3 { get; set; }
        public int bad_inj_mask { get; set; }
        public double sam_conc { get; set; }
        public string blank_di { get; set; }
        public string rt_update_mode { get; set; }
        public string rf_update_mode { get; set; }
        public double istd_conc1 { get; set; }
        public double istd_conc2 { get; set; }
        public double istd_conc3 { get; set; }
        public double istd_conc4 { get; set; }
        public double istd_conc5 { get; set; }
        public double istd_conc6 { get; set; }
        public double istd_conc7 { get; set; }
        public double istd_conc8 { get; set; }
        public double istd_conc9 { get; set; }
        public double istd_conc10 { get; set; }

        public void SetSamInjNo(int injectionNumber)
        {
            sam_inj_no = injectionNumber;
        }
    }

    /// <summary>A column of the extended data dictionary: the table it belongs to and its display name.</summary>
    public class cfs_exdd_data
    {
        public uint TableId { get; set; }
        public string ColumnId { get; set; }
        public string ColumnName { get; set; }
    }

    /// <summary>How a column of the extended data dictionary is displayed.</summary>
    public class cfs_exddisp_data
    {
        public string ColumnId { get; set; }
        public string DispFormat { get; set; }
    }

    public static class ExtendedDictionaryExtensions
    {
        /// <summary>The columns of one table.</summary>
        public static ReadOnlyCollection<cfs_exdd_data> FilterByTableId(this IEnumerable<cfs_exdd_data> columns, uint tableId)
        {
            return columns.Where(c => c.TableId == tableId).ToList().AsReadOnly();
        }
    }

    /// <summary>The analysis state of a measurement.</summary>
    public class cfs_anast_data
    {
        public bool AuthStatus { get; set; }
    }

    /// <summary>A detector channel of an injection.</summary>
    public class cfs_channel_data
    {
        public int channel_no { get; set; }
        /// <summary>The channel whose raw data this channel reads; a virtual channel's differs from its number.</summary>
        public int base_channel { get; set; }
        public RawDataProvider provider_no { get; set; }
        public string channel_name { get; set; }
        public string channel_descr { get; set; }
        public string detector_descr { get; set; }
        public int device_id { get; set; }
        public bool IsAuxiliary { get; set; }
    }

    /// <summary>The instrument information of a channel's raw data.</summary>
    public class cfs_iif_data
    {
        public string DataDescriptor { get; set; }
        /// <summary>Seconds since 1970-01-01 UTC; 0 where unknown.</summary>
        public long AcquisitionTime { get; set; }
        public string YAxisLabel { get; set; }
        /// <summary>The detector's full scale.</summary>
        public double FSD { get; set; }
    }

    /// <summary>A peak found on a channel.</summary>
    public class cfs_pk_data
    {
        public int pk_no { get; set; }
        public string pk_name { get; set; }
        public int gp_no { get; set; }
        public double pk_left_x { get; set; }
        public double pk_right_x { get; set; }
        public double base_left_y { get; set; }
        public double base_right_y { get; set; }
        public double fit_max_x { get; set; }
        public double fit_hght { get; set; }
        public double raw_max_y { get; set; }
        public double raw_hght { get; set; }
        public double area { get; set; }
        public double uncorr_area { get; set; }
        public double LeftXHalfMax { get; set; }
        public double RightXHalfMax { get; set; }
        public double LeftFitGradient { get; set; }
        public double RightFitGradient { get; set; }
        public double width_half { get; set; }
        public double width_10pc { get; set; }
        public double width_base { get; set; }
        public PeakFeaturesValues features { get; set; }
        public double amt_abs_area { get; set; }
        public double amt_abs_hght { get; set; }
        public double amt_norm_area { get; set; }
        public double amt_norm_hght { get; set; }
        public double amt_pc_area { get; set; }
        public double amt_pc_hght { get; set; }
        public double amt_mod_area { get; set; }
        public double amt_mod_hght { get; set; }
        public double amt_mod_user3 { get; set; }
        public double amt_mod_user4 { get; set; }
        public double amt_mod_user5 { get; set; }
        public double asymm_ratio { get; set; }
        public double tail_factor { get; set; }
        public double col_cap { get; set; }
        public double col_eff_half { get; set; }
        public double col_eff_base { get; set; }
        public double purity { get; set; }
        public double spectral_max { get; set; }
        public double res_ratio { get; set; }
        public double ret_value { get; set; }
        public double rel_ret_time { get; set; }
        public double scaled_pk_x { get; set; }
        public double id_mth_pk_x { get; set; }
        public double pgf { get; set; }
        public double m1 { get; set; }
        public double m2 { get; set; }
        public double m3 { get; set; }
        public double m4 { get; set; }
        public uint user_eq_warn { get; set; }
        public uint corrections { get; set; }
        public QuantWarningValues quant_warn_area { get; set; }
        public QuantWarningValues quant_warn_hght { get; set; }
        public uint stats_warn { get; set; }
        public uint stats_avail { get; set; }
    }

    /// <summary>A group of peaks on one baseline.</summary>
    public class cfs_pkg_data
    {
        public double gp_left_x { get; set; }
        public double gp_right_x { get; set; }
        public double gp_left_y { get; set; }
        public double gp_right_y { get; set; }
    }

    /// <summary>A named peak group found on a channel.</summary>
    public class cfs_gidg_data
    {
        public string GpName { get; set; }
    }

    /// <summary>A manual edit of the peaks.</summary>
    public class cfs_ppa3_data
    {
        public ManualEditAction act { get; set; }
        public double start_x { get; set; }
        public double end_x { get; set; }
        public SnapToData snap_to_data { get; set; }
    }

    /// <summary>The system suitability settings the peak parameters were computed by.</summary>
    public class cfs_ppa_data
    {
        /// <summary>The pharmacopoeia (USP, EP, ...).</summary>
        public string body_id { get; set; }
    }

    /// <summary>A hit of the library search for a peak.</summary>
    public class cfs_libsrchres_data
    {
        public int peak_no { get; set; }
        public double hit_quality_index { get; set; }
        public string library_name { get; set; }
        public string library_path { get; set; }
        public int library_entry_no { get; set; }
        public string hit_text_info { get; set; }
    }

    /// <summary>A calibrated peak of a method.</summary>
    public class cfs_calc_data
    {
        public string pk_name { get; set; }
        public string gp_name { get; set; }
        public bool is_istd { get; set; }
        public string istd_pk_name { get; set; }
        public ComponentType comp_type { get; set; }
        public bool is_calibration_group { get; set; }
        public ResponseFactorMode rf_mode { get; set; }
        public string named_pk_id { get; set; }
        public double relat_factor { get; set; }
        public CurveFitType curve_type { get; set; }
        public bool use_def { get; set; }
        public WeightFormula weighting { get; set; }
        public TransformationType x_trans { get; set; }
        public TransformationType y_trans { get; set; }
        public bool force_thro_origin { get; set; }
        public double cup1 { get; set; }
        public double cup2 { get; set; }
        public double cup3 { get; set; }
        public double cup4 { get; set; }
        public double cup5 { get; set; }
        public string cut1 { get; set; }
        public string cut2 { get; set; }
        public string cut3 { get; set; }
        public double purity { get; set; }
        public string extrap_hi_type { get; set; }
        public string extrap_lo_type { get; set; }
        public double extrap_hi_pc { get; set; }
        public double extrap_lo_pc { get; set; }
    }

    /// <summary>The calibration settings of a method.</summary>
    public class cfs_calm_data
    {
        public CalibrationBaseEnum cal_base { get; set; }
        public CalibrationTypeEnum cal_type { get; set; }
        public WeightFormula weighting { get; set; }
        public TransformationType x_trans { get; set; }
        public TransformationType y_trans { get; set; }
    }

    /// <summary>The concentration of a peak in a standard.</summary>
    public class cfs_cals_data
    {
        public string pk_name { get; set; }
        public string std_id { get; set; }
        public double conc { get; set; }
    }

    /// <summary>A standard (calibration level) of a method.</summary>
    public class cfs_std_data
    {
        public string std_id { get; set; }
    }

    /// <summary>How a peak of a method is identified.</summary>
    public class cfs_pidp_data
    {
        public string pk_name { get; set; }
        public int channel_no { get; set; }
        public double pk_max_x { get; set; }
        public double loc_win_minus { get; set; }
        public double loc_win_plus { get; set; }
        public IdentificationPeakIdMode pk_id_mode { get; set; }
        public bool ref_pk { get; set; }
    }

    /// <summary>A peak group of a method.</summary>
    public class cfs_gidm_data
    {
        public GroupIdentType gp_type { get; set; }
        public double start { get; set; }
        public double end { get; set; }
    }

    /// <summary>The integration settings of a channel.</summary>
    public class cfs_vtic_data
    {
        public int channel_no { get; set; }
        public IntegrationSuppress suppress { get; set; }
        public bool negative { get; set; }
        public double reject_area { get; set; }
        public double reject_hght { get; set; }
        public double reject_width { get; set; }
    }

    /// <summary>A timed integration event of a channel.</summary>
    public class cfs_vtie_data
    {
        public int channel_no { get; set; }
        public double tie_time { get; set; }
        public IntegrationEventType tie_event { get; set; }
        public IntegrationEventState tie_state { get; set; }
        public double tie_value { get; set; }
    }

    /// <summary>The calibration curve of a peak as computed for the sequence.</summary>
    public class cfs_sqcst_data
    {
        public string pk_name { get; set; }
        public CalibrationBaseEnum cal_base { get; set; }
        public CurveFitType curve_type { get; set; }
        public bool force_thro_origin { get; set; }
        public int num_coeffs { get; set; }
        public double coeff0 { get; set; }
        public double coeff1 { get; set; }
        public double coeff2 { get; set; }
        public double coeff3 { get; set; }
        public double coeff4 { get; set; }
        public double coeff5 { get; set; }
        public double coeff6 { get; set; }
        public double coeff_of_det { get; set; }
        public double std_error { get; set; }
        public string coeff_eq { get; set; }

        /// <summary>Whether the curve calibrates peak areas.</summary>
        public bool UseAreaCalibration()
        {
            return cal_base == CalibrationBaseEnum.Area || cal_base == CalibrationBaseEnum.Area_Or_Height;
        }

        /// <summary>Whether the curve calibrates peak heights.</summary>
        public bool UseHeightCalibration()
        {
            return cal_base == CalibrationBaseEnum.Height || cal_base == CalibrationBaseEnum.Area_Or_Height;
        }
    }

    /// <summary>A calibration point: a standard's injection and its results for a peak.</summary>
    public class cfs_calv_data
    {
        public string pk_name { get; set; }
        public int channel_number { get; set; }
        public int sample_number { get; set; }
        public int injection_number { get; set; }
        public int inj_stat { get; set; }
        public string std_id { get; set; }
        public double std_amt { get; set; }
        public double std_conc { get; set; }
        public double std_area { get; set; }
        public double std_hght { get; set; }
        public double std_purity { get; set; }
        public double std_volume { get; set; }
        public double DilutionFactor { get; set; }
        public double istd_ratio_area { get; set; }
        public double istd_ratio_hght { get; set; }
        public double rf_area { get; set; }
        public double rf_hght { get; set; }
        public double rrf_area { get; set; }
        public double rrf_hght { get; set; }
    }
}
