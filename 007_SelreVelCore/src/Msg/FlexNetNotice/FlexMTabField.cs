/*
 * Defines the typed records for market-table field notices: each concrete nested class ties one
 * fixed numeric field id from the MTAB_ constants to a value of one shape, such as int, long,
 * float, string, bytes, bid/ask entries, split info or a spread leg. Abstract bases, one per value
 * shape, store the value and extend BigString, which chains down to the root's "Field: n" text. A
 * static table, mtab_fids, keeps one size and validity record per id 0 to 255, indexed by id.
 * parseFidSizes checks that table once against a caller-supplied byte list and rewrites any entry
 * that disagrees. Because the table and its one-shot flag are static, that single call changes
 * what every reader in the process sees, and sizes read before it are the built-in ones.
 */
using System;

using BidAsk = SelreVel.Core.API.Instruments.BidAsk;
using SplitInfo = SelreVel.Core.API.Instruments.SplitInfo;
using SpreadLeg = SelreVel.Core.API.Instruments.SpreadLeg;
using InstEnums = SelreVel.Core.API.Util.InstEnums;

namespace SelreVel.Core.Msg.FlexNetNotice
{
    /// <summary>
    /// Root of every field record; it stores only the id passed up by a subclass. The value-shaped
    /// bases below add storage, and each concrete leaf fixes its id in its constructor, so a caller
    /// never picks the id when building a leaf.
    /// </summary>
    internal abstract class FlexMTabField : FlexFieldNotice
    {
        /// <summary>
        /// Field ids. For ids 0 to 255 the number is also the index of that id's record in
        /// mtab_fids, so the constant can be used directly to look up the expected byte width.
        /// </summary>
        public const int MTAB_high = 0;
        public const int MTAB_low = 1;
        public const int MTAB_prev = 2;
        public const int MTAB_open = 3;
        public const int MTAB_volume = 4;
        public const int MTAB_tvol = 5;
        public const int MTAB_high52 = 6;
        public const int MTAB_low52 = 7;
        public const int MTAB_condition = 8;
        public const int MTAB_high52_alert = 9;
        public const int MTAB_low52_alert = 10;
        public const int MTAB_eps = 11;
        public const int MTAB_yield = 12;
        public const int MTAB_byield = 13;
        public const int MTAB_ayield = 14;
        public const int MTAB_yield_hst = 15;
        public const int MTAB_yield_chg = 16;
        public const int MTAB_settle = 17;
        public const int MTAB_oi = 18;
        public const int MTAB_open2 = 19;
        public const int MTAB_close = 20;
        public const int MTAB_close2 = 21;
        public const int MTAB_tot_oi = 22;
        public const int MTAB_tot_vol = 23;
        public const int MTAB_up_doc = 24;
        public const int MTAB_chksum = 25;
        public const int MTAB_bid = 26;
        public const int MTAB_ask = 27;
        public const int MTAB_trade = 28;
        public const int MTAB_last = 29;
        public const int MTAB_last_time = 30;
        public const int MTAB_vwap = 31;
        public const int MTAB_bid_sz = 32;
        public const int MTAB_ask_sz = 33;
        public const int MTAB_bid_ask_base = 34;
        public const int MTAB_bid_1 = 35;
        public const int MTAB_ask_1 = 36;
        public const int MTAB_bid_sz_1 = 37;
        public const int MTAB_ask_sz_1 = 38;
        public const int MTAB_bid_tb_1 = 39;
        public const int MTAB_ask_tb_1 = 40;
        public const int MTAB_bid_2 = 41;
        public const int MTAB_ask_2 = 42;
        public const int MTAB_bid_sz_2 = 43;
        public const int MTAB_ask_sz_2 = 44;
        public const int MTAB_bid_tb_2 = 45;
        public const int MTAB_ask_tb_2 = 46;
        public const int MTAB_bid_3 = 47;
        public const int MTAB_ask_3 = 48;
        public const int MTAB_bid_sz_3 = 49;
        public const int MTAB_ask_sz_3 = 50;
        public const int MTAB_bid_tb_3 = 51;
        public const int MTAB_ask_tb_3 = 52;
        public const int MTAB_bid_4 = 53;
        public const int MTAB_ask_4 = 54;
        public const int MTAB_bid_sz_4 = 55;
        public const int MTAB_ask_sz_4 = 56;
        public const int MTAB_bid_tb_4 = 57;
        public const int MTAB_ask_tb_4 = 58;
        public const int MTAB_value = 59;
        public const int MTAB_expire = 60;
        public const int MTAB_trade_side = 61;
        public const int MTAB_all_field_request = 62;
        public const int MTAB_mflag = 63;
        public const int MTAB_new_bid_sz = 64;
        public const int MTAB_new_ask_sz = 65;
        public const int MTAB_bid_ext_1 = 66;
        public const int MTAB_ask_ext_1 = 67;
        public const int MTAB_bid_ext_2 = 68;
        public const int MTAB_ask_ext_2 = 69;
        public const int MTAB_bid_ext_3 = 70;
        public const int MTAB_ask_ext_3 = 71;
        public const int MTAB_bid_ext_4 = 72;
        public const int MTAB_ask_ext_4 = 73;
        /// <summary>
        /// From here a few ids reuse numbers already given to other names in this list, so the
        /// numeric value alone does not say which name was meant; the leaf class chosen decides it.
        /// </summary>
        public const int MTAB_idx_buyvol = 76;
        public const int MTAB_idx_volume = 77;
        public const int MTAB_ato_vol = 80;
        public const int MTAB_vwap_ext = 81;
        /// <summary>
        /// Ids in this run are the ones used by the Bid5 to AskTB6 leaves below, with table widths
        /// of 4 bytes for prices and sizes and 2 bytes for the TB entries (67, 68, 73, 74).
        /// </summary>
        public const int MTAB_bid_5 = 63;
        public const int MTAB_ask_5 = 64;
        public const int MTAB_bid_sz_5 = 65;
        public const int MTAB_ask_sz_5 = 66;
        public const int MTAB_bid_tb_5 = 67;
        public const int MTAB_ask_tb_5 = 68;
        public const int MTAB_bid_6 = 69;
        public const int MTAB_ask_6 = 70;
        public const int MTAB_bid_sz_6 = 71;
        public const int MTAB_ask_sz_6 = 72;
        public const int MTAB_bid_tb_6 = 73;
        public const int MTAB_ask_tb_6 = 74;
        public const int MTAB_volhi = 75;
        public const int MTAB_tvolhi = 76;
        public const int MTAB_value_hi = 77;
        public const int MTAB_inum = 78;
        public const int MTAB_symbol = 79;
        public const int MTAB_type = 80;
        public const int MTAB_dollars = 81;
        public const int MTAB_vlty = 82;
        public const int MTAB_oca = 83;
        public const int MTAB_union_mask = 84;
        public const int MTAB_exchange = 85;
        public const int MTAB_trule = 86;
        public const int MTAB_scale_flds = 87;
        public const int MTAB_hol_id = 88;
        public const int MTAB_currency_type = 89;
        public const int MTAB_tickcnt_flds = 90;
        public const int MTAB_scale_factor_flds = 91;
        public const int MTAB_euro_cnv_flds = 92;
        public const int MTAB_exclude_flags1_flds = 93;
        public const int MTAB_min_tick = 94;
        public const int MTAB_hack_price = 95;
        public const int MTAB_refresh_time = 96;
        public const int MTAB_optexch = 97;
        public const int MTAB_xlists_flds = 98;
        public const int MTAB_condition_flds = 99;
        public const int MTAB_trade_bate = 100;
        public const int MTAB_unused_short = 101;
        public const int MTAB_avg_delta = 102;
        public const int MTAB_hold_bate = 103;
        public const int MTAB_hold_price = 104;
        public const int MTAB_hold_last = 105;
        public const int MTAB_hold_time = 106;
        public const int MTAB_hold_size = 107;
        public const int MTAB_prev2d = 108;
        public const int MTAB_prev1w = 109;
        public const int MTAB_prev1m = 110;
        public const int MTAB_prev3m = 111;
        public const int MTAB_prev1y = 112;
        public const int MTAB_ssn_open1 = 113;
        public const int MTAB_ssn_open2 = 114;
        public const int MTAB_ssn_open3 = 115;
        public const int MTAB_open_vol = 116;
        public const int MTAB_ceiling = 117;
        public const int MTAB_floor = 118;
        public const int MTAB_biglot_vol = 119;
        public const int MTAB_oddlot_vol = 120;
        public const int MTAB_odd_vol_hi = 121;
        public const int MTAB_big_vol_hi = 122;
        public const int MTAB_main_vol = 123;
        public const int MTAB_foreign_vol = 124;
        public const int MTAB_main_vol_hi = 125;
        public const int MTAB_foreign_vol_hi = 126;
        public const int MTAB_bid_vol = 127;
        public const int MTAB_ask_vol = 128;
        public const int MTAB_bid_vol_hi = 129;
        public const int MTAB_ask_vol_hi = 130;
        public const int MTAB_biglot_value = 131;
        public const int MTAB_big_value_hi = 132;
        public const int MTAB_oddlot_value = 133;
        public const int MTAB_odd_value_hi = 134;
        public const int MTAB_main_value = 135;
        public const int MTAB_main_value_hi = 136;
        public const int MTAB_foreign_value = 137;
        public const int MTAB_foreign_value_hi = 138;
        public const int MTAB_deals = 139;
        public const int MTAB_main_deals = 140;
        public const int MTAB_buy_deals = 141;
        public const int MTAB_sell_deals = 142;
        public const int MTAB_cBar = 143;
        public const int MTAB_dntickhi = 144;
        public const int MTAB_uptickhi = 145;
        public const int MTAB_dntick = 146;
        public const int MTAB_uptick = 147;
        public const int MTAB_tickstamp = 148;
        public const int MTAB_cycle = 149;
        public const int MTAB_net = 150;
        public const int MTAB_last_size = 151;
        public const int MTAB_trade_size = 152;
        public const int MTAB_bid_size = 153;
        public const int MTAB_ask_size = 154;
        public const int MTAB_bate = 155;
        public const int MTAB_trade_tod = 156;
        public const int MTAB_bid_tod = 157;
        public const int MTAB_ask_tod = 158;
        public const int MTAB_last_exch = 159;
        public const int MTAB_trade_exch = 160;
        public const int MTAB_bid_exch = 161;
        public const int MTAB_ask_exch = 162;
        public const int MTAB_bid2 = 163;
        public const int MTAB_ask2 = 164;
        public const int MTAB_div = 165;
        public const int MTAB_div_type_flds = 166;
        public const int MTAB_div_date = 167;
        public const int MTAB_biglot_ext = 168;
        public const int MTAB_oddlot_ext = 169;
        public const int MTAB_issues_up = 170;
        public const int MTAB_issues_dn = 171;
        public const int MTAB_issues_unch = 172;
        public const int MTAB_notes = 173;
        public const int MTAB_status = 174;
        public const int MTAB_coupon = 175;
        public const int MTAB_issuer = 176;
        public const int MTAB_rating = 177;
        public const int MTAB_payments = 178;
        public const int MTAB_mature = 179;
        public const int MTAB_call_date = 180;
        public const int MTAB_bank = 181;
        public const int MTAB_forwards = 182;
        public const int MTAB_fxdoc = 183;
        public const int MTAB_fxmod = 184;
        public const int MTAB_fxpre = 185;
        public const int MTAB_fxpost = 186;
        public const int MTAB_ts1low = 187;
        public const int MTAB_fwd_term = 188;
        public const int MTAB_contribID = 189;
        public const int MTAB_pmonths_flds = 190;
        public const int MTAB_long_vol = 191;
        public const int MTAB_short_vol = 192;
        public const int MTAB_prev_oi = 193;
        public const int MTAB_usymb = 194;
        public const int MTAB_uprice_recent = 195;
        public const int MTAB_uprice_bid = 196;
        public const int MTAB_uprice_ask = 197;
        public const int MTAB_fut_bids = 198;
        public const int MTAB_fut_asks = 199;
        public const int MTAB_strike = 200;
        public const int MTAB_exmonth_flds = 201;
        public const int MTAB_strike_multiplier_flds = 202;
        public const int MTAB_orgstrike = 203;
        public const int MTAB_u_scale = 204;
        public const int MTAB_timeframe = 205;
        public const int MTAB_strike_scale_flds = 206;
        public const int MTAB_leg1 = 207;
        public const int MTAB_leg2 = 208;
        public const int MTAB_ticka = 209;
        public const int MTAB_desc = 210;
        public const int MTAB_isTick = 211;
        public const int MTAB_defcon = 212;
        public const int MTAB_avg_price = 213;
        public const int MTAB_lastblk = 214;
        public const int MTAB_bid_sec_1 = 215;
        public const int MTAB_bid_sec_2 = 216;
        public const int MTAB_bid_sec_3 = 217;
        public const int MTAB_bid_sec_4 = 218;
        public const int MTAB_bid_sec_5 = 219;
        public const int MTAB_bid_sec_6 = 220;
        public const int MTAB_ask_sec_1 = 221;
        public const int MTAB_ask_sec_2 = 222;
        public const int MTAB_ask_sec_3 = 223;
        public const int MTAB_ask_sec_4 = 224;
        public const int MTAB_ask_sec_5 = 225;
        public const int MTAB_ask_sec_6 = 226;
        public const int MTAB_BidSizeHi = 227;
        public const int MTAB_AskSizeHi = 228;
        public const int MTAB_buy_vol = 229;
        public const int MTAB_buy_volhi = 230;
        public const int MTAB_sell_vol = 231;
        public const int MTAB_sell_volhi = 232;
        public const int MTAB_buy_value = 233;
        public const int MTAB_buy_value_hi = 234;
        public const int MTAB_sell_value = 235;
        public const int MTAB_sell_value_hi = 236;
        public const int MTAB_avgPriceExt = 237;
        /// <summary>
        /// Ids 238 to 253 have table records with width 0 and valid set to false from the start.
        /// </summary>
        public const int MTAB_UNUSED_238 = 238;
        public const int MTAB_UNUSED_239 = 239;
        public const int MTAB_UNUSED_240 = 240;
        public const int MTAB_UNUSED_241 = 241;
        public const int MTAB_UNUSED_242 = 242;
        public const int MTAB_UNUSED_243 = 243;
        public const int MTAB_UNUSED_244 = 244;
        public const int MTAB_UNUSED_245 = 245;
        public const int MTAB_UNUSED_246 = 246;
        public const int MTAB_UNUSED_247 = 247;
        public const int MTAB_UNUSED_248 = 248;
        public const int MTAB_UNUSED_249 = 249;
        public const int MTAB_UNUSED_250 = 250;
        public const int MTAB_UNUSED_251 = 251;
        public const int MTAB_UNUSED_252 = 252;
        public const int MTAB_UNUSED_253 = 253;
        /// <summary>
        /// Last id below the sizes id; its table record is 2 bytes wide.
        /// </summary>
        public const int MTAB_fid_extended = 254;
        /// <summary>
        /// Serves three roles in parseFidSizes: the loop bound, so indexes 0 to 254 are checked and
        /// 255 is not; the expected width for table entries whose size is -1; and the last table
        /// index. Its own record is 255 bytes wide.
        /// </summary>
        public const int MTAB_fid_sizes = 255;
        /// <summary>
        /// Ids from 256 upward lie past the table's last index, 255, so mtab_fids has no record for
        /// them and indexing it with one of them throws.
        /// </summary>
        public const int MTAB_RESERVED_256 = 256;
        public const int MTAB_projected_vol = 257;
        public const int MTAB_projected_volhi = 258;
        public const int MTAB_projected_price = 259;
        public const int MTAB_trade_flags = 260;
        public const int MTAB_splitinfo = 261;
        public const int MTAB_sub_exchange = 262;
        public const int MTAB_imbalance = 263;
        public const int MTAB_money_in_out = 264;
        public const int MTAB_bid_7 = 265;
        public const int MTAB_ask_7 = 266;
        public const int MTAB_bid_8 = 267;
        public const int MTAB_ask_8 = 268;
        public const int MTAB_bid_9 = 269;
        public const int MTAB_ask_9 = 270;

        private const int price_size = 4;
        private const int time_size = 4;
        private const int float_size = 4;
        private const int long_size = 4;
        private const int short_size = 2;
        private const int byte_size = 1;
        /// <summary>
        /// Id given by the leaf constructor; it is not changed afterwards, and Field exposes it.
        /// </summary>
        private int field;
        /// <summary>
        /// One-shot guard for parseFidSizes. It is static, so it is shared by the whole process,
        /// not kept per notice.
        /// </summary>
        private static bool _parsedFidSizes = false;
        /// <summary>
        /// 256 records, one per id 0 to 255, listed in id order so that mtab_fids[i].fid == i for
        /// every entry. Width -1 appears for ids 79, 168, 169, 173, 176, 189, 194 and 210; width 0
        /// with valid true for 211, 212 and 214; and width 0 with valid false for 238 to 253. The
        /// array is public and its records are mutable, and parseFidSizes edits them in place.
        /// </summary>
        public static MTAB_FIDS[] mtab_fids = new MTAB_FIDS[]
        {
            new MTAB_FIDS(0, 4, true),
            new MTAB_FIDS(1, 4, true),
            new MTAB_FIDS(2, 4, true),
            new MTAB_FIDS(3, 4, true),
            new MTAB_FIDS(4, 4, true),
            new MTAB_FIDS(5, 4, true),
            new MTAB_FIDS(6, 4, true),
            new MTAB_FIDS(7, 4, true),
            new MTAB_FIDS(8, 1, true),
            new MTAB_FIDS(9, 2, true),
            new MTAB_FIDS(10, 2, true),
            new MTAB_FIDS(11, 2, true),
            new MTAB_FIDS(12, 4, true),
            new MTAB_FIDS(13, 4, true),
            new MTAB_FIDS(14, 4, true),
            new MTAB_FIDS(15, 4, true),
            new MTAB_FIDS(16, 4, true),
            new MTAB_FIDS(17, 4, true),
            new MTAB_FIDS(18, 4, true),
            new MTAB_FIDS(19, 4, true),
            new MTAB_FIDS(20, 4, true),
            new MTAB_FIDS(21, 4, true),
            new MTAB_FIDS(22, 4, true),
            new MTAB_FIDS(23, 4, true),
            new MTAB_FIDS(24, 2, true),
            new MTAB_FIDS(25, 2, true),
            new MTAB_FIDS(26, 4, true),
            new MTAB_FIDS(27, 4, true),
            new MTAB_FIDS(28, 4, true),
            new MTAB_FIDS(29, 4, true),
            new MTAB_FIDS(30, 4, true),
            new MTAB_FIDS(31, 4, true),
            new MTAB_FIDS(32, 4, true),
            new MTAB_FIDS(33, 4, true),
            new MTAB_FIDS(34, 4, true),
            new MTAB_FIDS(35, 4, true),
            new MTAB_FIDS(36, 4, true),
            new MTAB_FIDS(37, 4, true),
            new MTAB_FIDS(38, 4, true),
            new MTAB_FIDS(39, 2, true),
            new MTAB_FIDS(40, 2, true),
            new MTAB_FIDS(41, 4, true),
            new MTAB_FIDS(42, 4, true),
            new MTAB_FIDS(43, 4, true),
            new MTAB_FIDS(44, 4, true),
            new MTAB_FIDS(45, 2, true),
            new MTAB_FIDS(46, 2, true),
            new MTAB_FIDS(47, 4, true),
            new MTAB_FIDS(48, 4, true),
            new MTAB_FIDS(49, 4, true),
            new MTAB_FIDS(50, 4, true),
            new MTAB_FIDS(51, 2, true),
            new MTAB_FIDS(52, 2, true),
            new MTAB_FIDS(53, 4, true),
            new MTAB_FIDS(54, 4, true),
            new MTAB_FIDS(55, 4, true),
            new MTAB_FIDS(56, 4, true),
            new MTAB_FIDS(57, 2, true),
            new MTAB_FIDS(58, 2, true),
            new MTAB_FIDS(59, 4, true),
            new MTAB_FIDS(60, 4, true),
            new MTAB_FIDS(61, 4, true),
            new MTAB_FIDS(62, 4, true),
            new MTAB_FIDS(63, 4, true),
            new MTAB_FIDS(64, 4, true),
            new MTAB_FIDS(65, 4, true),
            new MTAB_FIDS(66, 4, true),
            new MTAB_FIDS(67, 2, true),
            new MTAB_FIDS(68, 2, true),
            new MTAB_FIDS(69, 4, true),
            new MTAB_FIDS(70, 4, true),
            new MTAB_FIDS(71, 4, true),
            new MTAB_FIDS(72, 4, true),
            new MTAB_FIDS(73, 2, true),
            new MTAB_FIDS(74, 2, true),
            new MTAB_FIDS(75, 2, true),
            new MTAB_FIDS(76, 2, true),
            new MTAB_FIDS(77, 4, true),
            new MTAB_FIDS(78, 4, true),
            new MTAB_FIDS(79, -1, true),
            new MTAB_FIDS(80, 2, true),
            new MTAB_FIDS(81, 4, true),
            new MTAB_FIDS(82, 2, true),
            new MTAB_FIDS(83, 20, true),
            new MTAB_FIDS(84, 2, true),
            new MTAB_FIDS(85, 2, true),
            new MTAB_FIDS(86, 2, true),
            new MTAB_FIDS(87, 2, true),
            new MTAB_FIDS(88, 1, true),
            new MTAB_FIDS(89, 1, true),
            new MTAB_FIDS(90, 1, true),
            new MTAB_FIDS(91, 2, true),
            new MTAB_FIDS(92, 2, true),
            new MTAB_FIDS(93, 2, true),
            new MTAB_FIDS(94, 2, true),
            new MTAB_FIDS(95, 4, true),
            new MTAB_FIDS(96, 4, true),
            new MTAB_FIDS(97, 4, true),
            new MTAB_FIDS(98, 2, true),
            new MTAB_FIDS(99, 2, true),
            new MTAB_FIDS(100, 2, true),
            new MTAB_FIDS(101, 2, true),
            new MTAB_FIDS(102, 2, true),
            new MTAB_FIDS(103, 2, true),
            new MTAB_FIDS(104, 4, true),
            new MTAB_FIDS(105, 4, true),
            new MTAB_FIDS(106, 4, true),
            new MTAB_FIDS(107, 4, true),
            new MTAB_FIDS(108, 4, true),
            new MTAB_FIDS(109, 4, true),
            new MTAB_FIDS(110, 4, true),
            new MTAB_FIDS(111, 4, true),
            new MTAB_FIDS(112, 4, true),
            new MTAB_FIDS(113, 4, true),
            new MTAB_FIDS(114, 4, true),
            new MTAB_FIDS(115, 4, true),
            new MTAB_FIDS(116, 4, true),
            new MTAB_FIDS(117, 4, true),
            new MTAB_FIDS(118, 4, true),
            new MTAB_FIDS(119, 4, true),
            new MTAB_FIDS(120, 4, true),
            new MTAB_FIDS(121, 2, true),
            new MTAB_FIDS(122, 2, true),
            new MTAB_FIDS(123, 4, true),
            new MTAB_FIDS(124, 4, true),
            new MTAB_FIDS(125, 2, true),
            new MTAB_FIDS(126, 2, true),
            new MTAB_FIDS(127, 4, true),
            new MTAB_FIDS(128, 4, true),
            new MTAB_FIDS(129, 2, true),
            new MTAB_FIDS(130, 2, true),
            new MTAB_FIDS(131, 4, true),
            new MTAB_FIDS(132, 4, true),
            new MTAB_FIDS(133, 4, true),
            new MTAB_FIDS(134, 4, true),
            new MTAB_FIDS(135, 4, true),
            new MTAB_FIDS(136, 4, true),
            new MTAB_FIDS(137, 4, true),
            new MTAB_FIDS(138, 4, true),
            new MTAB_FIDS(139, 4, true),
            new MTAB_FIDS(140, 4, true),
            new MTAB_FIDS(141, 4, true),
            new MTAB_FIDS(142, 4, true),
            new MTAB_FIDS(143, 26, true),
            new MTAB_FIDS(144, 2, true),
            new MTAB_FIDS(145, 2, true),
            new MTAB_FIDS(146, 4, true),
            new MTAB_FIDS(147, 4, true),
            new MTAB_FIDS(148, 4, true),
            new MTAB_FIDS(149, 2, true),
            new MTAB_FIDS(150, 4, true),
            new MTAB_FIDS(151, 4, true),
            new MTAB_FIDS(152, 4, true),
            new MTAB_FIDS(153, 4, true),
            new MTAB_FIDS(154, 4, true),
            new MTAB_FIDS(155, 2, true),
            new MTAB_FIDS(156, 2, true),
            new MTAB_FIDS(157, 2, true),
            new MTAB_FIDS(158, 2, true),
            new MTAB_FIDS(159, 1, true),
            new MTAB_FIDS(160, 1, true),
            new MTAB_FIDS(161, 1, true),
            new MTAB_FIDS(162, 1, true),
            new MTAB_FIDS(163, 72, true),
            new MTAB_FIDS(164, 72, true),
            new MTAB_FIDS(165, 4, true),
            new MTAB_FIDS(166, 2, true),
            new MTAB_FIDS(167, 2, true),
            new MTAB_FIDS(168, -1, true),
            new MTAB_FIDS(169, -1, true),
            new MTAB_FIDS(170, 2, true),
            new MTAB_FIDS(171, 2, true),
            new MTAB_FIDS(172, 2, true),
            new MTAB_FIDS(173, -1, true),
            new MTAB_FIDS(174, 2, true),
            new MTAB_FIDS(175, 4, true),
            new MTAB_FIDS(176, -1, true),
            new MTAB_FIDS(177, 1, true),
            new MTAB_FIDS(178, 1, true),
            new MTAB_FIDS(179, 2, true),
            new MTAB_FIDS(180, 2, true),
            new MTAB_FIDS(181, 4, true),
            new MTAB_FIDS(182, 28, true),
            new MTAB_FIDS(183, 2, true),
            new MTAB_FIDS(184, 2, true),
            new MTAB_FIDS(185, 4, true),
            new MTAB_FIDS(186, 4, true),
            new MTAB_FIDS(187, 4, true),
            new MTAB_FIDS(188, 2, true),
            new MTAB_FIDS(189, -1, true),
            new MTAB_FIDS(190, 4, true),
            new MTAB_FIDS(191, 4, true),
            new MTAB_FIDS(192, 4, true),
            new MTAB_FIDS(193, 4, true),
            new MTAB_FIDS(194, -1, true),
            new MTAB_FIDS(195, 4, true),
            new MTAB_FIDS(196, 4, true),
            new MTAB_FIDS(197, 4, true),
            new MTAB_FIDS(198, 60, true),
            new MTAB_FIDS(199, 60, true),
            new MTAB_FIDS(200, 4, true),
            new MTAB_FIDS(201, 2, true),
            new MTAB_FIDS(202, 2, true),
            new MTAB_FIDS(203, 4, true),
            new MTAB_FIDS(204, 1, true),
            new MTAB_FIDS(205, 1, true),
            new MTAB_FIDS(206, 2, true),
            new MTAB_FIDS(207, 16, true),
            new MTAB_FIDS(208, 16, true),
            new MTAB_FIDS(209, 16, true),
            new MTAB_FIDS(210, -1, true),
            new MTAB_FIDS(211, 0, true),
            new MTAB_FIDS(212, 0, true),
            new MTAB_FIDS(213, 4, true),
            new MTAB_FIDS(214, 0, true),
            new MTAB_FIDS(215, 1, true),
            new MTAB_FIDS(216, 1, true),
            new MTAB_FIDS(217, 1, true),
            new MTAB_FIDS(218, 1, true),
            new MTAB_FIDS(219, 1, true),
            new MTAB_FIDS(220, 1, true),
            new MTAB_FIDS(221, 1, true),
            new MTAB_FIDS(222, 1, true),
            new MTAB_FIDS(223, 1, true),
            new MTAB_FIDS(224, 1, true),
            new MTAB_FIDS(225, 1, true),
            new MTAB_FIDS(226, 1, true),
            new MTAB_FIDS(227, 6, true),
            new MTAB_FIDS(228, 6, true),
            new MTAB_FIDS(229, 4, true),
            new MTAB_FIDS(230, 2, true),
            new MTAB_FIDS(231, 4, true),
            new MTAB_FIDS(232, 2, true),
            new MTAB_FIDS(233, 4, true),
            new MTAB_FIDS(234, 4, true),
            new MTAB_FIDS(235, 4, true),
            new MTAB_FIDS(236, 4, true),
            new MTAB_FIDS(237, 1, true),
            new MTAB_FIDS(238, 0, false),
            new MTAB_FIDS(239, 0, false),
            new MTAB_FIDS(240, 0, false),
            new MTAB_FIDS(241, 0, false),
            new MTAB_FIDS(242, 0, false),
            new MTAB_FIDS(243, 0, false),
            new MTAB_FIDS(244, 0, false),
            new MTAB_FIDS(245, 0, false),
            new MTAB_FIDS(246, 0, false),
            new MTAB_FIDS(247, 0, false),
            new MTAB_FIDS(248, 0, false),
            new MTAB_FIDS(249, 0, false),
            new MTAB_FIDS(250, 0, false),
            new MTAB_FIDS(251, 0, false),
            new MTAB_FIDS(252, 0, false),
            new MTAB_FIDS(253, 0, false),
            new MTAB_FIDS(254, 2, true),
            new MTAB_FIDS(255, 255, true)
        };

        /// <summary>
        /// Tells callers whether parseFidSizes has already run. It turns true at the start of that
        /// call, not at the end.
        /// </summary>
        public static bool parsedFidSizes {
            get { return _parsedFidSizes; }
        }

        /// <summary>
        /// One entry of mtab_fids. fid is fixed, while size and valid can be overwritten by
        /// parseFidSizes, so code that caches them before that call may hold values the table no
        /// longer has.
        /// </summary>
        public class MTAB_FIDS {
            public readonly int fid;
            /// <summary>
            /// Byte width of the field. -1 is a table marker that parseFidSizes compares as 255;
            /// after a mismatch this holds the width from the incoming list instead.
            /// </summary>
            public int size;
            /// <summary>
            /// Starts true except for ids 238 to 253. parseFidSizes sets it to false on a mismatch
            /// and never sets it back to true.
            /// </summary>
            public bool valid;

            public MTAB_FIDS(int f, int s, bool v) {
                this.fid = f;
                this.size = s;
                this.valid = v;
            }
        } // class MTAB_FIDS

        /// <summary>
        /// Compares the built-in widths against the list sizes, where sizes[i] is the width for id
        /// i, and adopts the list's value wherever they differ. Only the first call does anything.
        /// The list must hold at least 255 bytes, because indexes 0 to 254 are read. A shorter
        /// array throws IndexOutOfRangeException part way through, and since the flag is already
        /// set, later calls return without finishing the rest.
        /// </summary>
        public static void parseFidSizes(byte[] sizes) {
            // Any later call returns at once, even with a different list, so the table reflects
            // only the first list passed in.
            if (_parsedFidSizes) {
                return;
            }
            // The flag is set before the loop, so a throw inside the loop still counts as parsed.
            _parsedFidSizes = true;

            // Stops at 254, so entry 255 keeps its built-in width of 255 whatever sizes[255]
            // holds.
            for (int i = 0; i < MTAB_fid_sizes; i++) {
                int curSize;
                // The byte cast leaves table widths unchanged, since all of them other than -1
                // fall in 0 to 255.
                if (mtab_fids[i].size != -1) {
                    curSize = (byte)mtab_fids[i].size;
                } else {
                    // A -1 entry counts as matching only when the list gives 255. For id 79,
                    // sizes[79] == 255 leaves size at -1 and valid at true; any other byte
                    // replaces it.
                    curSize = MTAB_fid_sizes;
                }
                // The byte in sizes is promoted to int in 0 to 255 before the compare. For
                // example, id 8 has width 1: sizes[8] == 1 leaves the entry alone, while sizes[8]
                // == 2 makes size 2 and valid false.
                if (curSize != sizes[i]) {
                    // The list's width replaces the table's, including -1 entries, which then hold
                    // a concrete width.
                    mtab_fids[i].size = (int)sizes[i];
                    mtab_fids[i].valid = false;
                }
            }
        }

        /// <summary>
        /// Protected, so only the nested value bases can call it; each leaf passes one of the MTAB_
        /// constants through them.
        /// </summary>
        protected FlexMTabField(int field) {
            this.field = field;
        }

        internal int Field { get { return field; } }

        // Used for debugging
        internal virtual string BigString() {
            // Produces "Field: " followed by the id, with no leading space. Subclasses put their
            // type name directly in front, so High(5) gives "HighField: 0 Value: 5".
            return "Field: " + Field;
        }

        /// <summary>
        /// Base for fields carried as raw bytes; it keeps the caller's array reference as given.
        /// </summary>
        internal abstract class ByteArrayField : FlexMTabField
        {
            private byte[] value;

            internal ByteArrayField(int field, byte[] value)
                : base(field)
            {
                this.value = value;
            }

            internal byte[] Value { get { return value; } }

            internal override string BigString() {
                // For a non-null array, string concatenation calls Object.ToString on the array,
                // which yields "System.Byte[]", so the bytes themselves do not appear in the text;
                // a null array gives an empty value text.
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Base for fields whose value is a plain 32-bit int, stored exactly as passed with no
        /// sentinel mapping.
        /// </summary>
        internal abstract class IntField : FlexMTabField
        {
            private int value;

            internal IntField(int field, int value)
                : base(field)
            {
                this.value = value;
            }

            internal int Value { get { return value; } }

            internal override string BigString() {
                // Builds the runtime type name, then "Field: id", then " Value: n"; for example,
                // Bid(1234) gives "BidField: 26 Value: 1234".
                return GetType().Name + base.BigString() + " Value: " + Value;
            }
        }

        /// <summary>
        /// Base for fields held as 64-bit values. Its two constructors differ: the long one stores
        /// the argument unchanged, while the int one maps values near int.MinValue to
        /// InstEnums.NoNumLong.
        /// </summary>
        internal abstract class LongField : FlexMTabField
        {
            private long value;

            /// <summary>
            /// No mapping here: a long of -2147483648 is stored as that number, not as NoNumLong.
            /// </summary>
            internal LongField(int field, long value)
                : base(field)
            {
                this.value = value;
            }

            /// <summary>
            /// Used when the value arrives as a 32-bit int; C# overload resolution picks it
            /// whenever the argument's static type is int.
            /// </summary>
            internal LongField(int field, int value)
                : base(field)
            {
                // Any int from -2147483648 through -2147483640, nine values, becomes
                // InstEnums.NoNumLong; anything above is widened unchanged, so -5 stays -5 and
                // -2147483639 stays -2147483639.
                this.value = value <= -2147483640 ? InstEnums.NoNumLong : (long)value;
            }

            internal long Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + Value;
            }
        }

        /// <summary>
        /// Base for single-precision float values, stored as passed; BigString prints them with the
        /// current culture's float formatting.
        /// </summary>
        internal abstract class FloatField : FlexMTabField
        {
            private float value;

            internal FloatField(int field, float value)
                : base(field)
            {
                this.value = value;
            }

            internal float Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + Value;
            }
        }

        /// <summary>
        /// Base for text values. A null string is kept as null and shows as empty text in
        /// BigString, because concatenating null adds nothing.
        /// </summary>
        internal abstract class StringField : FlexMTabField
        {
            private string value;

            internal StringField(int field, string value)
                : base(field)
            {
                this.value = value;
            }

            internal string Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + Value;
            }
        }

        /// <summary>
        /// Base for fields held as an int array, such as id 143. It keeps the reference it is
        /// given, so later changes by the caller to that array show through Value.
        /// </summary>
        internal abstract class CBarField : FlexMTabField
        {
            private int[] bars;

            internal CBarField(int field, int[] bars)
                : base(field)
            {
                this.bars = bars;
            }

            internal int[] Value { get { return bars; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Base for fields that hold several BidAsk entries in one array. The reference is stored
        /// without copying, so changes by the caller show through Value.
        /// </summary>
        internal abstract class BidAskFields : FlexMTabField
        {
            private BidAsk[] value;

            internal BidAskFields(int field, BidAsk[] value)
                : base(field)
            {
                this.value = value;
            }

            internal BidAsk[] Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Base for fields that hold a single BidAsk instance; BigString shows an empty value text
        /// when it is null.
        /// </summary>
        internal abstract class BidAskField : FlexMTabField
        {
            private BidAsk value;

            internal BidAskField(int field, BidAsk value)
                : base(field)
            {
                this.value = value;
            }

            internal BidAsk Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Base for the split-info field; it stores the SplitInfo reference as given.
        /// </summary>
        internal abstract class SplitInfoField : FlexMTabField
        {
            private SplitInfo value;

            internal SplitInfoField(int field, SplitInfo value)
                : base(field)
            {
                this.value = value;
            }

            internal SplitInfo Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Base for fields holding an int array of prices, used by Forwards. Like CBarField, it
        /// keeps the reference it is given.
        /// </summary>
        internal abstract class PriceArrayField : FlexMTabField
        {
            private int[] value;

            internal PriceArrayField(int field, int[] value)
                : base(field)
            {
                this.value = value;
            }

            internal int[] Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Base for spread-leg fields; Leg1 and Leg2 are its only leaves in this file.
        /// </summary>
        internal abstract class SpreadField : FlexMTabField
        {
            private SpreadLeg value;

            internal SpreadField(int field, SpreadLeg value)
                : base(field)
            {
                this.value = value;
            }

            internal SpreadLeg Value { get { return value; } }

            internal override string BigString() {
                return GetType().Name + base.BigString() + " Value: " + (Value == null ? "" : Value.ToString());
            }
        }

        /// <summary>
        /// Id 0, 4 bytes wide in the table; the int is stored as given.
        /// </summary>
        internal class High : IntField
        {
            internal High(int value)
                : base(MTAB_high, value)
            {
            }
        }

        /// <summary>
        /// Id 1, 4 bytes wide in the table.
        /// </summary>
        internal class Low : IntField
        {
            internal Low(int value)
                : base(MTAB_low, value)
            {
            }
        }

        /// <summary>
        /// Id 2, 4 bytes wide in the table.
        /// </summary>
        internal class Prev : IntField
        {
            internal Prev(int value)
                : base(MTAB_prev, value)
            {
            }
        }

        /// <summary>
        /// Id 3, 4 bytes wide in the table.
        /// </summary>
        internal class Open : IntField
        {
            internal Open(int value)
                : base(MTAB_open, value)
            {
            }
        }

        /// <summary>
        /// Id 4, 4 bytes wide in the table, held as a long. The constructor used decides sentinel
        /// handling: new Vol(int.MinValue) stores NoNumLong, while new Vol((long)int.MinValue)
        /// stores -2147483648.
        /// </summary>
        internal class Vol : LongField
        {
            internal Vol(long value)
                : base(MTAB_volume, value)
            {
            }

            /// <summary>
            /// Routes to LongField's int constructor, so values at or below -2147483640 become
            /// NoNumLong.
            /// </summary>
            internal Vol(int value)
                : base(FlexMTabField.MTAB_volume, value)
            {
            }
        }

        /// <summary>
        /// Id 5, 4 bytes wide, held as a long. Like Vol, it offers both a long and an int
        /// constructor, and only the int one applies the NoNumLong mapping.
        /// </summary>
        internal class TVol : LongField
        {
            internal TVol(long value)
                : base(MTAB_tvol, value)
            {
            }

            internal TVol(int value)
                : base(MTAB_tvol, value)
            {
            }
        }

        /// <summary>
        /// Id 6, 4 bytes wide in the table.
        /// </summary>
        internal class High52 : IntField
        {
            internal High52(int value)
                : base(MTAB_high52, value)
            {
            }
        }

        /// <summary>
        /// Id 7, 4 bytes wide in the table.
        /// </summary>
        internal class Low52 : IntField
        {
            internal Low52(int value)
                : base(MTAB_low52, value)
            {
            }
        }

        /// <summary>
        /// Id 8, whose table width is 1 byte; the value still travels here as a full int.
        /// </summary>
        internal class Condition : IntField
        {
            internal Condition(int value)
                : base(MTAB_condition, value)
            {
            }
        }

        /// <summary>
        /// Id 9, 2 bytes wide in the table; the value is widened to int.
        /// </summary>
        internal class High52Alert : IntField
        {
            internal High52Alert(int value)
                : base(MTAB_high52_alert, value)
            {
            }
        }

        /// <summary>
        /// Id 10, 2 bytes wide in the table.
        /// </summary>
        internal class Low52Alert : IntField
        {
            internal Low52Alert(int value)
                : base(MTAB_low52_alert, value)
            {
            }
        }

        /// <summary>
        /// Id 11, 2 bytes wide in the table, held as an int.
        /// </summary>
        internal class EPS : IntField
        {
            internal EPS(int value)
                : base(MTAB_eps, value)
            {
            }
        }

        /// <summary>
        /// Id 12, 4 bytes wide in the table, held as a float.
        /// </summary>
        internal class Yield : FloatField
        {
            internal Yield(float value)
                : base(MTAB_yield, value)
            {
            }
        }

        /// <summary>
        /// Id 13, 4 bytes wide, float.
        /// </summary>
        internal class BYield : FloatField
        {
            internal BYield(float value)
                : base(MTAB_byield, value)
            {
            }
        }

        /// <summary>
        /// Id 14, 4 bytes wide, float.
        /// </summary>
        internal class AYield : FloatField
        {
            internal AYield(float value)
                : base(MTAB_ayield, value)
            {
            }
        }

        /// <summary>
        /// Id 15, 4 bytes wide, float.
        /// </summary>
        internal class YieldHist : FloatField
        {
            internal YieldHist(float value)
                : base(MTAB_yield_hst, value)
            {
            }
        }

        /// <summary>
        /// Id 16, 4 bytes wide, float.
        /// </summary>
        internal class YieldChg : FloatField
        {
            internal YieldChg(float value)
                : base(MTAB_yield_chg, value)
            {
            }
        }

        /// <summary>
        /// Id 17, 4 bytes wide, int.
        /// </summary>
        internal class Settle : IntField
        {
            internal Settle(int value)
                : base(MTAB_settle, value)
            {
            }
        }

        /// <summary>
        /// Id 18, 4 bytes wide. It has only an int constructor, so its value always passes through
        /// the NoNumLong mapping of LongField.
        /// </summary>
        internal class OI : LongField
        {
            internal OI(int value)
                : base(MTAB_oi, value)
            {
            }
        }

        /// <summary>
        /// Id 19, 4 bytes wide in the table.
        /// </summary>
        internal class Open2 : IntField
        {
            internal Open2(int value)
                : base(MTAB_open2, value)
            {
            }
        }

        /// <summary>
        /// Id 20, 4 bytes wide in the table.
        /// </summary>
        internal class Close : IntField
        {
            internal Close(int value)
                : base(MTAB_close, value)
            {
            }
        }

        /// <summary>
        /// Id 21, 4 bytes wide in the table.
        /// </summary>
        internal class Close2 : IntField
        {
            internal Close2(int value)
                : base(MTAB_close2, value)
            {
            }
        }

        /// <summary>
        /// Id 22, 4 bytes wide, held as an int rather than a long, so there is no sentinel mapping
        /// here.
        /// </summary>
        internal class TotOI : IntField
        {
            internal TotOI(int value)
                : base(MTAB_tot_oi, value)
            {
            }
        }

        /// <summary>
        /// Id 23, 4 bytes wide, held as an int; unlike Vol, this value gets no sentinel mapping.
        /// </summary>
        internal class TotVol : IntField
        {
            internal TotVol(int value)
                : base(MTAB_tot_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 24, 2 bytes wide in the table.
        /// </summary>
        internal class UpDoc : IntField
        {
            internal UpDoc(int value)
                : base(MTAB_up_doc, value)
            {
            }
        }

        /// <summary>
        /// Id 25, 2 bytes wide in the table.
        /// </summary>
        internal class ChkSum : IntField
        {
            internal ChkSum(int value)
                : base(MTAB_chksum, value)
            {
            }
        }

        /// <summary>
        /// Id 26, 4 bytes wide in the table.
        /// </summary>
        internal class Bid : IntField
        {
            internal Bid(int value)
                : base(MTAB_bid, value)
            {
            }
        }

        /// <summary>
        /// Id 27, 4 bytes wide in the table.
        /// </summary>
        internal class Ask : IntField
        {
            internal Ask(int value)
                : base(MTAB_ask, value)
            {
            }
        }

        /// <summary>
        /// Id 28, 4 bytes wide in the table.
        /// </summary>
        internal class Trade : IntField
        {
            internal Trade(int value)
                : base(MTAB_trade, value)
            {
            }
        }

        /// <summary>
        /// Id 29, 4 bytes wide in the table.
        /// </summary>
        internal class Last : IntField
        {
            internal Last(int value)
                : base(MTAB_last, value)
            {
            }
        }

        /// <summary>
        /// Id 30, 4 bytes wide in the table.
        /// </summary>
        internal class LastTime : IntField
        {
            internal LastTime(int value)
                : base(MTAB_last_time, value)
            {
            }
        }

        /// <summary>
        /// Id 31, 4 bytes wide in the table.
        /// </summary>
        internal class VWAP : IntField
        {
            internal VWAP(int value)
                : base(MTAB_vwap, value)
            {
            }
        }

        /// <summary>
        /// Uses id 153, not MTAB_bid_sz (32); its table width is 4 bytes.
        /// </summary>
        internal class BidSize : IntField
        {
            internal BidSize(int value)
                : base(MTAB_bid_size, value)
            {
            }
        }

        /// <summary>
        /// Uses id 154, not MTAB_ask_sz (33); its table width is 4 bytes.
        /// </summary>
        internal class AskSize : IntField
        {
            internal AskSize(int value)
                : base(MTAB_ask_size, value)
            {
            }
        }

        /// <summary>
        /// Id 34, 4 bytes wide in the table.
        /// </summary>
        internal class BidAskBase : IntField
        {
            internal BidAskBase(int value)
                : base(MTAB_bid_ask_base, value)
            {
            }
        }

        /// <summary>
        /// First of four level groups, each made of bid, ask, bid size, ask size and two TB values.
        /// Level 1 uses ids 35 to 40.
        /// </summary>
        internal class BidDelta1 : IntField
        {
            internal BidDelta1(int value)
                : base(MTAB_bid_1, value)
            {
            }
        }

        internal class AskDelta1 : IntField
        {
            internal AskDelta1(int value)
                : base(MTAB_ask_1, value)
            {
            }
        }

        internal class BidSize1 : IntField
        {
            internal BidSize1(int value)
                : base(MTAB_bid_sz_1, value)
            {
            }
        }

        internal class AskSize1 : IntField
        {
            internal AskSize1(int value)
                : base(MTAB_ask_sz_1, value)
            {
            }
        }

        /// <summary>
        /// Id 39; the TB entries are 2 bytes wide in the table, while the price and size entries of
        /// the same level are 4 bytes.
        /// </summary>
        internal class BidTB1 : IntField
        {
            internal BidTB1(int value)
                : base(MTAB_bid_tb_1, value)
            {
            }
        }

        internal class AskTB1 : IntField
        {
            internal AskTB1(int value)
                : base(MTAB_ask_tb_1, value)
            {
            }
        }

        /// <summary>
        /// Level 2 uses ids 41 to 46 in the same order as level 1.
        /// </summary>
        internal class BidDelta2 : IntField
        {
            internal BidDelta2(int value)
                : base(MTAB_bid_2, value)
            {
            }
        }

        internal class AskDelta2 : IntField
        {
            internal AskDelta2(int value)
                : base(MTAB_ask_2, value)
            {
            }
        }

        internal class BidSize2 : IntField
        {
            internal BidSize2(int value)
                : base(MTAB_bid_sz_2, value)
            {
            }
        }

        internal class AskSize2 : IntField
        {
            internal AskSize2(int value)
                : base(MTAB_ask_sz_2, value)
            {
            }
        }

        internal class BidTB2 : IntField
        {
            internal BidTB2(int value)
                : base(MTAB_bid_tb_2, value)
            {
            }
        }

        internal class AskTB2 : IntField
        {
            internal AskTB2(int value)
                : base(MTAB_ask_tb_2, value)
            {
            }
        }

        /// <summary>
        /// Level 3 uses ids 47 to 52.
        /// </summary>
        internal class BidDelta3 : IntField
        {
            internal BidDelta3(int value)
                : base(MTAB_bid_3, value)
            {
            }
        }

        internal class AskDelta3 : IntField
        {
            internal AskDelta3(int value)
                : base(MTAB_ask_3, value)
            {
            }
        }

        internal class BidSize3 : IntField
        {
            internal BidSize3(int value)
                : base(MTAB_bid_sz_3, value)
            {
            }
        }

        internal class AskSize3 : IntField
        {
            internal AskSize3(int value)
                : base(MTAB_ask_sz_3, value)
            {
            }
        }

        internal class BidTB3 : IntField
        {
            internal BidTB3(int value)
                : base(MTAB_bid_tb_3, value)
            {
            }
        }

        internal class AskTB3 : IntField
        {
            internal AskTB3(int value)
                : base(MTAB_ask_tb_3, value)
            {
            }
        }

        /// <summary>
        /// Level 4 uses ids 53 to 58; its class names drop the Delta word used by levels 1 to 3.
        /// </summary>
        internal class Bid4 : IntField
        {
            internal Bid4(int value)
                : base(MTAB_bid_4, value)
            {
            }
        }

        internal class Ask4 : IntField
        {
            internal Ask4(int value)
                : base(MTAB_ask_4, value)
            {
            }
        }

        internal class BidSize4 : IntField
        {
            internal BidSize4(int value)
                : base(MTAB_bid_sz_4, value)
            {
            }
        }

        internal class AskSize4 : IntField
        {
            internal AskSize4(int value)
                : base(MTAB_ask_sz_4, value)
            {
            }
        }

        internal class BidTB4 : IntField
        {
            internal BidTB4(int value)
                : base(MTAB_bid_tb_4, value)
            {
            }
        }

        internal class AskTB4 : IntField
        {
            internal AskTB4(int value)
                : base(MTAB_ask_tb_4, value)
            {
            }
        }

        /// <summary>
        /// Level 5 uses ids 63 to 68. It reuses numbers that also name mflag and the new-size and
        /// extended bid/ask constants, so only the class type separates them.
        /// </summary>
        internal class Bid5 : IntField
        {
            internal Bid5(int value)
                : base(MTAB_bid_5, value)
            {
            }
        }

        internal class Ask5 : IntField
        {
            internal Ask5(int value)
                : base(MTAB_ask_5, value)
            {
            }
        }

        internal class BidSize5 : IntField
        {
            internal BidSize5(int value)
                : base(MTAB_bid_sz_5, value)
            {
            }
        }

        internal class AskSize5 : IntField
        {
            internal AskSize5(int value)
                : base(MTAB_ask_sz_5, value)
            {
            }
        }

        internal class BidTB5 : IntField
        {
            internal BidTB5(int value)
                : base(MTAB_bid_tb_5, value)
            {
            }
        }

        internal class AskTB5 : IntField
        {
            internal AskTB5(int value)
                : base(MTAB_ask_tb_5, value)
            {
            }
        }

        /// <summary>
        /// Level 6 uses ids 69 to 74, with the TB entries 73 and 74 being 2 bytes wide in the
        /// table.
        /// </summary>
        internal class Bid6 : IntField
        {
            internal Bid6(int value)
                : base(MTAB_bid_6, value)
            {
            }
        }

        internal class Ask6 : IntField
        {
            internal Ask6(int value)
                : base(MTAB_ask_6, value)
            {
            }
        }

        internal class BidSize6 : IntField
        {
            internal BidSize6(int value)
                : base(MTAB_bid_sz_6, value)
            {
            }
        }

        internal class AskSize6 : IntField
        {
            internal AskSize6(int value)
                : base(MTAB_ask_sz_6, value)
            {
            }
        }

        internal class BidTB6 : IntField
        {
            internal BidTB6(int value)
                : base(MTAB_bid_tb_6, value)
            {
            }
        }

        internal class AskTB6 : IntField
        {
            internal AskTB6(int value)
                : base(MTAB_ask_tb_6, value)
            {
            }
        }

        /// <summary>
        /// Id 75, 2 bytes wide in the table, but held as a long. Only the long constructor exists,
        /// so no NoNumLong mapping is applied.
        /// </summary>
        internal class VolHi : LongField
        {
            internal VolHi(long value)
                : base(MTAB_volhi, value)
            {
            }
        }

        /// <summary>
        /// Id 76, 2 bytes wide in the table, with only a long constructor.
        /// </summary>
        internal class TVolHi : LongField
        {
            internal TVolHi(long value)
                : base(MTAB_tvolhi, value)
            {
            }
        }

        /// <summary>
        /// Id 59, 4 bytes wide. It offers int and long constructors, and only the int one maps
        /// near-minimum values to NoNumLong.
        /// </summary>
        internal class ValueFld : LongField
        {
            internal ValueFld(long value)
                : base(MTAB_value, value)
            {
            }

            internal ValueFld(int value)
                : base(MTAB_value, value)
            {
            }
        }

        /// <summary>
        /// Id 77, 4 bytes wide, with only a long constructor.
        /// </summary>
        internal class ValueHi : LongField
        {
            internal ValueHi(long value)
                : base(MTAB_value_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 78, 4 bytes wide in the table.
        /// </summary>
        internal class Inum : IntField
        {
            internal Inum(int value)
                : base(MTAB_inum, value)
            {
            }
        }

        /// <summary>
        /// Id 79, whose table width is the -1 marker; the text arrives already decoded as a string.
        /// </summary>
        internal class Symbol : StringField
        {
            internal Symbol(string value)
                : base(MTAB_symbol, value)
            {
            }
        }

        /// <summary>
        /// Id 80, 2 bytes wide. Inside FlexMTabField the simple name Type now means this class, so
        /// code here that wants System.Type must write it out in full; GetType() is unaffected.
        /// </summary>
        internal class Type : IntField
        {
            internal Type(int value)
                : base(MTAB_type, value)
            {
            }
        }

        /// <summary>
        /// Id 81, 4 bytes wide, held as a float.
        /// </summary>
        internal class Dollars : FloatField
        {
            internal Dollars(float value)
                : base(MTAB_dollars, value)
            {
            }
        }

        /// <summary>
        /// Id 82, 2 bytes wide, held as an int.
        /// </summary>
        internal class Volatility : IntField
        {
            internal Volatility(int value)
                : base(MTAB_vlty, value)
            {
            }
        }

        /// <summary>
        /// Id 83, 20 bytes wide in the table, carried as raw bytes with no decoding here.
        /// </summary>
        internal class OCA : ByteArrayField
        {
            internal OCA(byte[] value)
                : base(MTAB_oca, value)
            {
            }
        }

        /// <summary>
        /// Id 84, 2 bytes wide in the table.
        /// </summary>
        internal class UnionMask : IntField
        {
            internal UnionMask(int value)
                : base(MTAB_union_mask, value)
            {
            }
        }

        /// <summary>
        /// Id 85, 2 bytes wide in the table.
        /// </summary>
        internal class Exchange : IntField
        {
            internal Exchange(int value)
                : base(MTAB_exchange, value)
            {
            }
        }

        /// <summary>
        /// Id 86, 2 bytes wide in the table.
        /// </summary>
        internal class TRule : IntField
        {
            internal TRule(int value)
                : base(MTAB_trule, value)
            {
            }
        }

        /// <summary>
        /// Id 87, 2 bytes wide in the table.
        /// </summary>
        internal class ScaleFlds : IntField
        {
            internal ScaleFlds(int value)
                : base(MTAB_scale_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 88, 1 byte wide in the table.
        /// </summary>
        internal class HolidayID : IntField
        {
            internal HolidayID(int value)
                : base(MTAB_hol_id, value)
            {
            }
        }

        /// <summary>
        /// Id 89, 1 byte wide in the table.
        /// </summary>
        internal class CurrencyType : IntField
        {
            internal CurrencyType(int value)
                : base(MTAB_currency_type, value)
            {
            }
        }

        /// <summary>
        /// Id 90, 1 byte wide in the table.
        /// </summary>
        internal class TickCountFlds : IntField
        {
            internal TickCountFlds(int value)
                : base(MTAB_tickcnt_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 91, 2 bytes wide in the table.
        /// </summary>
        internal class ScaleFactorFlds : IntField
        {
            internal ScaleFactorFlds(int value)
                : base(MTAB_scale_factor_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 92, 2 bytes wide in the table.
        /// </summary>
        internal class EuroCnvFlds : IntField
        {
            internal EuroCnvFlds(int value)
                : base(MTAB_euro_cnv_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 93, 2 bytes wide in the table.
        /// </summary>
        internal class ExcludeFlags1Flds : IntField
        {
            internal ExcludeFlags1Flds(int value)
                : base(MTAB_exclude_flags1_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 94, 2 bytes wide in the table.
        /// </summary>
        internal class MinTick : IntField
        {
            internal MinTick(int value)
                : base(MTAB_min_tick, value)
            {
            }
        }

        /// <summary>
        /// Id 95, 4 bytes wide in the table.
        /// </summary>
        internal class HackPrice : IntField
        {
            internal HackPrice(int value)
                : base(MTAB_hack_price, value)
            {
            }
        }

        /// <summary>
        /// Id 96, 4 bytes wide in the table.
        /// </summary>
        internal class RefreshTime : IntField
        {
            internal RefreshTime(int value)
                : base(MTAB_refresh_time, value)
            {
            }
        }

        /// <summary>
        /// Id 97, 4 bytes wide in the table.
        /// </summary>
        internal class OptExch : IntField
        {
            internal OptExch(int value)
                : base(MTAB_optexch, value)
            {
            }
        }


        /// <summary>
        /// Id 98, 2 bytes wide in the table.
        /// </summary>
        internal class XlistsFlds : IntField
        {
            internal XlistsFlds(int value)
                : base(MTAB_xlists_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 99, 2 bytes wide in the table.
        /// </summary>
        internal class ConditionFlds : IntField
        {
            internal ConditionFlds(int value)
                : base(MTAB_condition_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 100, 2 bytes wide in the table.
        /// </summary>
        internal class TradeBate : IntField
        {
            internal TradeBate(int value)
                : base(MTAB_trade_bate, value)
            {
            }
        }

        /// <summary>
        /// Id 101, 2 bytes wide in the table.
        /// </summary>
        internal class UnusedShort : IntField
        {
            internal UnusedShort(int value)
                : base(MTAB_unused_short, value)
            {
            }
        }

        /// <summary>
        /// Id 102, 2 bytes wide in the table.
        /// </summary>
        internal class AvgDelta : IntField
        {
            internal AvgDelta(int value)
                : base(MTAB_avg_delta, value)
            {
            }
        }

        /// <summary>
        /// Id 103, 2 bytes wide; the hold ids that follow, 104 to 107, are 4 bytes each.
        /// </summary>
        internal class HoldBate : IntField
        {
            internal HoldBate(int value)
                : base(MTAB_hold_bate, value)
            {
            }
        }

        /// <summary>
        /// Id 104, 4 bytes wide in the table.
        /// </summary>
        internal class HoldPrice : IntField
        {
            internal HoldPrice(int value)
                : base(MTAB_hold_price, value)
            {
            }
        }

        internal class HoldLast : IntField
        {
            internal HoldLast(int value)
                : base(MTAB_hold_last, value)
            {
            }
        }

        internal class HoldTime : IntField
        {
            internal HoldTime(int value)
                : base(MTAB_hold_time, value)
            {
            }
        }

        internal class HoldSize : IntField
        {
            internal HoldSize(int value)
                : base(MTAB_hold_size, value)
            {
            }
        }

        /// <summary>
        /// Id 108; the prior-period ids 108 to 112 are each 4 bytes wide in the table.
        /// </summary>
        internal class Prev2D : IntField
        {
            internal Prev2D(int value)
                : base(MTAB_prev2d, value)
            {
            }
        }

        internal class Prev1W : IntField
        {
            internal Prev1W(int value)
                : base(MTAB_prev1w, value)
            {
            }
        }

        internal class Prev1M : IntField
        {
            internal Prev1M(int value)
                : base(MTAB_prev1m, value)
            {
            }
        }

        internal class Prev3M : IntField
        {
            internal Prev3M(int value)
                : base(MTAB_prev3m, value)
            {
            }
        }

        internal class Prev1Y : IntField
        {
            internal Prev1Y(int value)
                : base(MTAB_prev1y, value)
            {
            }
        }

        /// <summary>
        /// Id 113; the session-open ids 113 to 115 are each 4 bytes wide in the table.
        /// </summary>
        internal class SsnOpen1 : IntField
        {
            internal SsnOpen1(int value)
                : base(MTAB_ssn_open1, value)
            {
            }
        }

        internal class SsnOpen2 : IntField
        {
            internal SsnOpen2(int value)
                : base(MTAB_ssn_open2, value)
            {
            }
        }

        internal class SsnOpen3 : IntField
        {
            internal SsnOpen3(int value)
                : base(MTAB_ssn_open3, value)
            {
            }
        }

        /// <summary>
        /// Id 116, 4 bytes wide, held as an int.
        /// </summary>
        internal class OpenVol : IntField
        {
            internal OpenVol(int value)
                : base(MTAB_open_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 117, 4 bytes wide in the table.
        /// </summary>
        internal class Ceiling : IntField
        {
            internal Ceiling(int value)
                : base(MTAB_ceiling, value)
            {
            }
        }

        /// <summary>
        /// Id 118, 4 bytes wide in the table.
        /// </summary>
        internal class Floor : IntField
        {
            internal Floor(int value)
                : base(MTAB_floor, value)
            {
            }
        }

        /// <summary>
        /// Id 119, 4 bytes wide. This and the volume and value leaves through id 138 have only long
        /// constructors, so none of them applies the NoNumLong mapping.
        /// </summary>
        internal class BigLotVol : LongField
        {
            internal BigLotVol(long value)
                : base(MTAB_biglot_vol, value)
            {
            }
        }

        internal class OddLotVol : LongField
        {
            internal OddLotVol(long value)
                : base(MTAB_oddlot_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 121, 2 bytes wide in the table, yet held as a long.
        /// </summary>
        internal class OddVolHi : LongField
        {
            internal OddVolHi(long value)
                : base(MTAB_odd_vol_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 122, 2 bytes wide in the table, held as a long.
        /// </summary>
        internal class BigVolHi : LongField
        {
            internal BigVolHi(long value)
                : base(MTAB_big_vol_hi, value)
            {
            }
        }

        internal class MainVol : LongField
        {
            internal MainVol(long value)
                : base(MTAB_main_vol, value)
            {
            }
        }

        internal class ForeignVol : LongField
        {
            internal ForeignVol(long value)
                : base(MTAB_foreign_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 125, 2 bytes wide in the table.
        /// </summary>
        internal class MainVolHi : LongField
        {
            internal MainVolHi(long value)
                : base(MTAB_main_vol_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 126, 2 bytes wide in the table.
        /// </summary>
        internal class ForeignVolHi : LongField
        {
            internal ForeignVolHi(long value)
                : base(MTAB_foreign_vol_hi, value)
            {
            }
        }

        internal class BidVol : LongField
        {
            internal BidVol(long value)
                : base(MTAB_bid_vol, value)
            {
            }
        }

        internal class AskVol : LongField
        {
            internal AskVol(long value)
                : base(MTAB_ask_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 129, 2 bytes wide in the table.
        /// </summary>
        internal class BidVolHi : LongField
        {
            internal BidVolHi(long value)
                : base(MTAB_bid_vol_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 130, 2 bytes wide in the table.
        /// </summary>
        internal class AskVolHi : LongField
        {
            internal AskVolHi(long value)
                : base(MTAB_ask_vol_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 131; ids 131 to 138 are each 4 bytes wide in the table.
        /// </summary>
        internal class BigLotValue : LongField
        {
            internal BigLotValue(long value)
                : base(MTAB_biglot_value, value)
            {
            }
        }

        internal class BigValueHi : LongField
        {
            internal BigValueHi(long value)
                : base(MTAB_big_value_hi, value)
            {
            }
        }

        internal class OddLotValue : LongField
        {
            internal OddLotValue(long value)
                : base(MTAB_oddlot_value, value)
            {
            }
        }

        internal class OddValueHi : LongField
        {
            internal OddValueHi(long value)
                : base(MTAB_odd_value_hi, value)
            {
            }
        }

        internal class MainValue : LongField
        {
            internal MainValue(long value)
                : base(MTAB_main_value, value)
            {
            }
        }

        internal class MainValueHi : LongField
        {
            internal MainValueHi(long value)
                : base(MTAB_main_value_hi, value)
            {
            }
        }

        internal class ForeignValue : LongField
        {
            internal ForeignValue(long value)
                : base(MTAB_foreign_value, value)
            {
            }
        }

        internal class ForeignValueHi : LongField
        {
            internal ForeignValueHi(long value)
                : base(MTAB_foreign_value_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 139; the deal-count ids 139 to 142 are 4 bytes each and held as ints.
        /// </summary>
        internal class Deals : IntField
        {
            internal Deals(int value)
                : base(MTAB_deals, value)
            {
            }
        }

        internal class MainDeals : IntField
        {
            internal MainDeals(int value)
                : base(MTAB_main_deals, value)
            {
            }
        }

        internal class BuyDeals : IntField
        {
            internal BuyDeals(int value)
                : base(MTAB_buy_deals, value)
            {
            }
        }

        internal class SellDeals : IntField
        {
            internal SellDeals(int value)
                : base(MTAB_sell_deals, value)
            {
            }
        }

        /// <summary>
        /// Id 143, 26 bytes wide in the table, held as an int array whose reference is kept as
        /// given.
        /// </summary>
        internal class CBar : CBarField
        {
            internal CBar(int[] value)
                : base(MTAB_cBar, value)
            {
            }
        }

        /// <summary>
        /// Id 144, 2 bytes wide in the table, with only a long constructor.
        /// </summary>
        internal class DnTickHi : LongField
        {
            internal DnTickHi(long value)
                : base(MTAB_dntickhi, value)
            {
            }
        }

        /// <summary>
        /// Id 145, 2 bytes wide in the table.
        /// </summary>
        internal class UpTickHi : LongField
        {
            internal UpTickHi(long value)
                : base(MTAB_uptickhi, value)
            {
            }
        }

        /// <summary>
        /// Id 146, 4 bytes wide in the table.
        /// </summary>
        internal class DnTick : LongField
        {
            internal DnTick(long value)
                : base(MTAB_dntick, value)
            {
            }
        }

        /// <summary>
        /// Id 147, 4 bytes wide in the table.
        /// </summary>
        internal class UpTick : LongField
        {
            internal UpTick(long value)
                : base(MTAB_uptick, value)
            {
            }
        }

        /// <summary>
        /// Id 148, 4 bytes wide in the table.
        /// </summary>
        internal class Tickstamp : IntField
        {
            internal Tickstamp(int value)
                : base(MTAB_tickstamp, value)
            {
            }
        }

        /// <summary>
        /// Id 149, 2 bytes wide in the table.
        /// </summary>
        internal class Cycle : IntField
        {
            internal Cycle(int value)
                : base(MTAB_cycle, value)
            {
            }
        }

        /// <summary>
        /// Id 150, 4 bytes wide in the table.
        /// </summary>
        internal class Net : IntField
        {
            internal Net(int value)
                : base(MTAB_net, value)
            {
            }
        }

        /// <summary>
        /// Id 151, 4 bytes wide in the table.
        /// </summary>
        internal class LastSize : IntField
        {
            internal LastSize(int value)
                : base(MTAB_last_size, value)
            {
            }
        }

        /// <summary>
        /// Id 152, 4 bytes wide in the table.
        /// </summary>
        internal class TradeSize : IntField
        {
            internal TradeSize(int value)
                : base(MTAB_trade_size, value)
            {
            }
        }

        /// <summary>
        /// Id 155, 2 bytes wide in the table.
        /// </summary>
        internal class Bate : IntField
        {
            internal Bate(int value)
                : base(MTAB_bate, value)
            {
            }
        }

        /// <summary>
        /// Id 156; the time ids 156 to 158 are each 2 bytes wide in the table.
        /// </summary>
        internal class TradeTOD : IntField
        {
            internal TradeTOD(int value)
                : base(MTAB_trade_tod, value)
            {
            }
        }

        internal class BidTOD : IntField
        {
            internal BidTOD(int value)
                : base(MTAB_bid_tod, value)
            {
            }
        }

        internal class AskTOD : IntField
        {
            internal AskTOD(int value)
                : base(MTAB_ask_tod, value)
            {
            }
        }

        /// <summary>
        /// Id 159; the exchange ids 159 to 162 are 1 byte each in the table and widened to int
        /// here.
        /// </summary>
        internal class LastExch : IntField
        {
            internal LastExch(int value)
                : base(MTAB_last_exch, value)
            {
            }
        }

        internal class TradeExch : IntField
        {
            internal TradeExch(int value)
                : base(MTAB_trade_exch, value)
            {
            }
        }

        internal class BidExch : IntField
        {
            internal BidExch(int value)
                : base(MTAB_bid_exch, value)
            {
            }
        }

        internal class AskExch : IntField
        {
            internal AskExch(int value)
                : base(MTAB_ask_exch, value)
            {
            }
        }

        /// <summary>
        /// Id 163, 72 bytes wide in the table, held as a BidAsk array.
        /// </summary>
        internal class Bid2 : BidAskFields
        {
            internal Bid2(BidAsk[] value)
                : base(MTAB_bid2, value)
            {
            }
        }

        /// <summary>
        /// Id 164, 72 bytes wide, held as a BidAsk array.
        /// </summary>
        internal class Ask2 : BidAskFields
        {
            internal Ask2(BidAsk[] value)
                : base(MTAB_ask2, value)
            {
            }
        }

        /// <summary>
        /// Id 165, 4 bytes wide in the table.
        /// </summary>
        internal class Div : IntField
        {
            internal Div(int value)
                : base(MTAB_div, value)
            {
            }
        }

        /// <summary>
        /// Id 166, 2 bytes wide in the table.
        /// </summary>
        internal class DivTypeFlds : IntField
        {
            internal DivTypeFlds(int value)
                : base(MTAB_div_type_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 167, 2 bytes wide in the table.
        /// </summary>
        internal class DivDate : IntField
        {
            internal DivDate(int value)
                : base(MTAB_div_date, value)
            {
            }
        }

        /// <summary>
        /// Id 168, with table width -1, held as text.
        /// </summary>
        internal class BigLotExt : StringField
        {
            internal BigLotExt(string value)
                : base(MTAB_biglot_ext, value)
            {
            }
        }

        /// <summary>
        /// Id 169, with table width -1, held as text.
        /// </summary>
        internal class OddLotExt : StringField
        {
            internal OddLotExt(string value)
                : base(MTAB_oddlot_ext, value)
            {
            }
        }

        /// <summary>
        /// Id 170; the issue-count ids 170 to 172 are each 2 bytes wide in the table.
        /// </summary>
        internal class IssuesUp : IntField
        {
            internal IssuesUp(int value)
                : base(MTAB_issues_up, value)
            {
            }
        }

        internal class IssuesDn : IntField
        {
            internal IssuesDn(int value)
                : base(MTAB_issues_dn, value)
            {
            }
        }

        internal class IssuesUnch : IntField
        {
            internal IssuesUnch(int value)
                : base(MTAB_issues_unch, value)
            {
            }
        }

        /// <summary>
        /// Id 173, with table width -1, held as text.
        /// </summary>
        internal class Notes : StringField
        {
            internal Notes(string value)
                : base(MTAB_notes, value)
            {
            }
        }

        /// <summary>
        /// Id 174, 2 bytes wide in the table.
        /// </summary>
        internal class Status : IntField
        {
            internal Status(int value)
                : base(MTAB_status, value)
            {
            }
        }

        /// <summary>
        /// Id 175, 4 bytes wide, held as an int rather than a float.
        /// </summary>
        internal class Coupon : IntField
        {
            internal Coupon(int value)
                : base(MTAB_coupon, value)
            {
            }
        }

        /// <summary>
        /// Id 176, with table width -1, held as text.
        /// </summary>
        internal class Issuer : StringField
        {
            internal Issuer(string value)
                : base(MTAB_issuer, value)
            {
            }
        }

        /// <summary>
        /// Id 177, 1 byte wide in the table.
        /// </summary>
        internal class Rating : IntField
        {
            internal Rating(int value)
                : base(MTAB_rating, value)
            {
            }
        }

        /// <summary>
        /// Id 178, 1 byte wide in the table.
        /// </summary>
        internal class Payments : IntField
        {
            internal Payments(int value)
                : base(MTAB_payments, value)
            {
            }
        }

        /// <summary>
        /// Id 179, 2 bytes wide in the table.
        /// </summary>
        internal class Mature : IntField
        {
            internal Mature(int value)
                : base(MTAB_mature, value)
            {
            }
        }

        /// <summary>
        /// Id 180, 2 bytes wide in the table.
        /// </summary>
        internal class CallDate : IntField
        {
            internal CallDate(int value)
                : base(MTAB_call_date, value)
            {
            }
        }

        /// <summary>
        /// Id 181, 4 bytes wide in the table, yet held here as a string.
        /// </summary>
        internal class Bank : StringField
        {
            internal Bank(string value)
                : base(MTAB_bank, value)
            {
            }
        }

        /// <summary>
        /// Id 182, 28 bytes wide in the table, held as an int array of prices.
        /// </summary>
        internal class Forwards : PriceArrayField
        {
            internal Forwards(int[] value)
                : base(MTAB_forwards, value)
            {
            }
        }

        /// <summary>
        /// Id 183; this and id 184 are 2 bytes wide, while 185 and 186 are 4 bytes wide.
        /// </summary>
        internal class FXDoc : IntField
        {
            internal FXDoc(int value)
                : base(MTAB_fxdoc, value)
            {
            }
        }

        internal class FXMod : IntField
        {
            internal FXMod(int value)
                : base(MTAB_fxmod, value)
            {
            }
        }

        internal class FXPre : IntField
        {
            internal FXPre(int value)
                : base(MTAB_fxpre, value)
            {
            }
        }

        internal class FXPost : IntField
        {
            internal FXPost(int value)
                : base(MTAB_fxpost, value)
            {
            }
        }

        /// <summary>
        /// Id 187, 4 bytes wide in the table.
        /// </summary>
        internal class TS1Low : IntField
        {
            internal TS1Low(int value)
                : base(MTAB_ts1low, value)
            {
            }
        }

        /// <summary>
        /// Id 188, 2 bytes wide in the table.
        /// </summary>
        internal class FwdTerm : IntField
        {
            internal FwdTerm(int value)
                : base(MTAB_fwd_term, value)
            {
            }
        }

        /// <summary>
        /// Id 189, with table width -1, held as text.
        /// </summary>
        internal class ContribID : StringField
        {
            internal ContribID(string value)
                : base(MTAB_contribID, value)
            {
            }
        }

        /// <summary>
        /// Id 190, 4 bytes wide in the table.
        /// </summary>
        internal class PMonthsFlds : IntField
        {
            internal PMonthsFlds(int value)
                : base(MTAB_pmonths_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 191, 4 bytes wide, held as an int, so unlike the LongField volumes it gets no
        /// sentinel mapping.
        /// </summary>
        internal class LongVol : IntField
        {
            internal LongVol(int value)
                : base(MTAB_long_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 192, 4 bytes wide, held as an int.
        /// </summary>
        internal class ShortVol : IntField
        {
            internal ShortVol(int value)
                : base(MTAB_short_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 193, 4 bytes wide in the table.
        /// </summary>
        internal class PrevOI : IntField
        {
            internal PrevOI(int value)
                : base(MTAB_prev_oi, value)
            {
            }
        }

        /// <summary>
        /// Id 194, with table width -1, held as text.
        /// </summary>
        internal class USymb : StringField
        {
            internal USymb(string value)
                : base(MTAB_usymb, value)
            {
            }
        }

        /// <summary>
        /// Id 195; the ids 195 to 197 are each 4 bytes wide in the table.
        /// </summary>
        internal class UPriceRecent : IntField
        {
            internal UPriceRecent(int value)
                : base(MTAB_uprice_recent, value)
            {
            }
        }

        internal class UPriceBid : IntField
        {
            internal UPriceBid(int value)
                : base(MTAB_uprice_bid, value)
            {
            }
        }

        internal class UPriceAsk : IntField
        {
            internal UPriceAsk(int value)
                : base(MTAB_uprice_ask, value)
            {
            }
        }

        /// <summary>
        /// Id 60, 4 bytes wide in the table.
        /// </summary>
        internal class Expire : IntField
        {
            internal Expire(int value)
                : base(MTAB_expire, value)
            {
            }
        }

        /// <summary>
        /// Shares id 59 with ValueFld but has only the long constructor, so an int argument is
        /// widened to long without the NoNumLong mapping.
        /// </summary>
        internal class Value1 : LongField
        {
            internal Value1(long value)
                : base(MTAB_value, value)
            {
            }
        }

        /// <summary>
        /// Id 61, 4 bytes wide in the table.
        /// </summary>
        internal class TradeSide : IntField
        {
            internal TradeSide(int value)
                : base(MTAB_trade_side, value)
            {
            }
        }

        /// <summary>
        /// Id 63, whose number is also used by MTAB_bid_5.
        /// </summary>
        internal class MFlag : IntField
        {
            internal MFlag(int value)
                : base(MTAB_mflag, value)
            {
            }
        }

        /// <summary>
        /// Id 66; the extended bid/ask ids 66 to 73 overlap the numbers of the level-5 and level-6
        /// constants.
        /// </summary>
        internal class BidExt1 : IntField
        {
            internal BidExt1(int value)
                : base(MTAB_bid_ext_1, value)
            {
            }
        }

        internal class AskExt1 : IntField
        {
            internal AskExt1(int value)
                : base(MTAB_ask_ext_1, value)
            {
            }
        }

        internal class BidExt2 : IntField
        {
            internal BidExt2(int value)
                : base(MTAB_bid_ext_2, value)
            {
            }
        }

        internal class AskExt2 : IntField
        {
            internal AskExt2(int value)
                : base(MTAB_ask_ext_2, value)
            {
            }
        }

        internal class BidExt3 : IntField
        {
            internal BidExt3(int value)
                : base(MTAB_bid_ext_3, value)
            {
            }
        }

        internal class AskExt3 : IntField
        {
            internal AskExt3(int value)
                : base(MTAB_ask_ext_3, value)
            {
            }
        }

        internal class BidExt4 : IntField
        {
            internal BidExt4(int value)
                : base(MTAB_bid_ext_4, value)
            {
            }
        }

        internal class AskExt4 : IntField
        {
            internal AskExt4(int value)
                : base(MTAB_ask_ext_4, value)
            {
            }
        }

        /// <summary>
        /// Id 76, the same number as MTAB_tvolhi, held as a long.
        /// </summary>
        internal class BuyVolumeExt : LongField
        {
            internal BuyVolumeExt(long value)
                : base(MTAB_idx_buyvol, value)
            {
            }
        }

        /// <summary>
        /// Id 77, the same number as MTAB_value_hi, held as a long.
        /// </summary>
        internal class VolumeExt : LongField
        {
            internal VolumeExt(long value)
                : base(MTAB_idx_volume, value)
            {
            }
        }

        /// <summary>
        /// Id 80, the same number as MTAB_type.
        /// </summary>
        internal class ATOVolume : IntField
        {
            internal ATOVolume(int value)
                : base(MTAB_ato_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 81, the same number as MTAB_dollars, held as an int.
        /// </summary>
        internal class VWAPExt : IntField
        {
            internal VWAPExt(int value)
                : base(MTAB_vwap_ext, value)
            {
            }
        }

        /// <summary>
        /// Id 198, 60 bytes wide in the table, held as a BidAsk array.
        /// </summary>
        internal class FutBids : BidAskFields
        {
            internal FutBids(BidAsk[] value)
                : base(MTAB_fut_bids, value)
            {
            }
        }

        /// <summary>
        /// Id 199, 60 bytes wide, held as a BidAsk array.
        /// </summary>
        internal class FutAsks : BidAskFields
        {
            internal FutAsks(BidAsk[] value)
                : base(MTAB_fut_asks, value)
            {
            }
        }

        /// <summary>
        /// Id 200, 4 bytes wide in the table.
        /// </summary>
        internal class Strike : IntField
        {
            internal Strike(int value)
                : base(MTAB_strike, value)
            {
            }
        }

        /// <summary>
        /// Id 201, 2 bytes wide in the table.
        /// </summary>
        internal class ExMonthsFlds : IntField
        {
            internal ExMonthsFlds(int value)
                : base(MTAB_exmonth_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 202, 2 bytes wide in the table.
        /// </summary>
        internal class StrikeMultiplierFlds : IntField
        {
            internal StrikeMultiplierFlds(int value)
                : base(MTAB_strike_multiplier_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 203, 4 bytes wide in the table, held as a float.
        /// </summary>
        internal class OrgStrike : FloatField
        {
            internal OrgStrike(float value)
                : base(MTAB_orgstrike, value)
            {
            }
        }

        /// <summary>
        /// Id 204, 1 byte wide in the table.
        /// </summary>
        internal class UScale : IntField
        {
            internal UScale(int value)
                : base(MTAB_u_scale, value)
            {
            }
        }

        /// <summary>
        /// Id 205, 1 byte wide in the table.
        /// </summary>
        internal class Timeframe : IntField
        {
            internal Timeframe(int value)
                : base(MTAB_timeframe, value)
            {
            }
        }

        /// <summary>
        /// Id 206, 2 bytes wide in the table.
        /// </summary>
        internal class StrikeScaleFlds : IntField
        {
            internal StrikeScaleFlds(int value)
                : base(MTAB_strike_scale_flds, value)
            {
            }
        }

        /// <summary>
        /// Id 207, 16 bytes wide in the table, held as a SpreadLeg.
        /// </summary>
        internal class Leg1 : SpreadField
        {
            internal Leg1(SpreadLeg value)
                : base(MTAB_leg1, value)
            {
            }
        }

        /// <summary>
        /// Id 208, 16 bytes wide in the table, held as a SpreadLeg.
        /// </summary>
        internal class Leg2 : SpreadField
        {
            internal Leg2(SpreadLeg value)
                : base(MTAB_leg2, value)
            {
            }
        }

        /// <summary>
        /// Id 209, 16 bytes wide in the table. It holds raw bytes plus three values split out of a
        /// separate control byte.
        /// </summary>
        internal class TickA : ByteArrayField
        {
            /// <summary>
            /// True when the top bit, 0x80, of the control byte is set.
            /// </summary>
            public bool isStart { get; private set; }
            /// <summary>
            /// True when bit 0x40 of the control byte is set.
            /// </summary>
            public bool isLast { get; private set; }
            /// <summary>
            /// The low six bits of the control byte, so always in 0 to 63.
            /// </summary>
            public int Count { get; private set; }

            /// <summary>
            /// The control byte is passed separately from the payload, and only its bits set the
            /// three properties.
            /// </summary>
            internal TickA(byte ntick, byte[] value)
                : base(MTAB_ticka, value)
            {
                // For ntick 0xC5, the top bit is set, so isStart is true.
                isStart = (ntick & 0x80) == 0x80;
                // For ntick 0xC5, bit 0x40 is set, so isLast is true.
                isLast = (ntick & 0x40) == 0x40;
                // For ntick 0xC5, the count is 0x05, which is 5; the top two flag bits never
                // affect the count.
                Count = ntick & 0x3F;
            }

            /// <summary>
            /// 0xC5 gives "[Start Last 5]" and 0x03 gives "[3]". The words keep their trailing
            /// space, so the count follows directly.
            /// </summary>
            public override string ToString() {
                return "[" + (isStart ? "Start " : "") + (isLast ? "Last " : "") + Count + "]";
            }

            internal override string BigString() {
                // The base call already adds the type name, the id and the byte array text, so the
                // result holds two " Value: " parts, for example "TickATickAField: 209 Value:
                // System.Byte[] Value: [Start 3]".
                return GetType().Name + base.BigString() + " Value: " + ToString();
            }
        }

        /// <summary>
        /// Id 210, with table width -1, held as text.
        /// </summary>
        internal class Desc : StringField
        {
            internal Desc(string value)
                : base(MTAB_desc, value)
            {
            }
        }

        /// <summary>
        /// Id 213, 4 bytes wide in the table.
        /// </summary>
        internal class AvgPrice : IntField
        {
            internal AvgPrice(int value)
                : base(MTAB_avg_price, value)
            {
            }
        }

        /// <summary>
        /// Id 215; the bid ids 215 to 220 and the ask ids 221 to 226 are each 1 byte wide in the
        /// table.
        /// </summary>
        internal class BidSec1 : IntField
        {
            internal BidSec1(int value)
                : base(MTAB_bid_sec_1, value)
            {
            }
        }

        internal class BidSec2 : IntField
        {
            internal BidSec2(int value)
                : base(MTAB_bid_sec_2, value)
            {
            }
        }

        internal class BidSec3 : IntField
        {
            internal BidSec3(int value)
                : base(MTAB_bid_sec_3, value)
            {
            }
        }

        internal class BidSec4 : IntField
        {
            internal BidSec4(int value)
                : base(MTAB_bid_sec_4, value)
            {
            }
        }

        internal class BidSec5 : IntField
        {
            internal BidSec5(int value)
                : base(MTAB_bid_sec_5, value)
            {
            }
        }

        internal class BidSec6 : IntField
        {
            internal BidSec6(int value)
                : base(MTAB_bid_sec_6, value)
            {
            }
        }

        internal class AskSec1 : IntField
        {
            internal AskSec1(int value)
                : base(MTAB_ask_sec_1, value)
            {
            }
        }

        internal class AskSec2 : IntField
        {
            internal AskSec2(int value)
                : base(MTAB_ask_sec_2, value)
            {
            }
        }

        internal class AskSec3 : IntField
        {
            internal AskSec3(int value)
                : base(MTAB_ask_sec_3, value)
            {
            }
        }

        internal class AskSec4 : IntField
        {
            internal AskSec4(int value)
                : base(MTAB_ask_sec_4, value)
            {
            }
        }

        internal class AskSec5 : IntField
        {
            internal AskSec5(int value)
                : base(MTAB_ask_sec_5, value)
            {
            }
        }

        internal class AskSec6 : IntField
        {
            internal AskSec6(int value)
                : base(MTAB_ask_sec_6, value)
            {
            }
        }

        /// <summary>
        /// Id 229, 4 bytes wide, with only a long constructor.
        /// </summary>
        internal class BuyVol : LongField
        {
            internal BuyVol(long value)
                : base(MTAB_buy_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 230, 2 bytes wide in the table, held as a long.
        /// </summary>
        internal class BuyVolHi : LongField
        {
            internal BuyVolHi(long value)
                : base(MTAB_buy_volhi, value)
            {
            }
        }

        /// <summary>
        /// Id 257, past the table's last index, so mtab_fids holds no width for it.
        /// </summary>
        internal class ProjectedVol : LongField
        {
            internal ProjectedVol(long value)
                : base(MTAB_projected_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 258, past the table's range.
        /// </summary>
        internal class ProjectedVolHi : LongField
        {
            internal ProjectedVolHi(long value)
                : base(MTAB_projected_volhi, value)
            {
            }
        }

        /// <summary>
        /// Id 259, past the table's range, held as an int.
        /// </summary>
        internal class ProjectedPrice : IntField
        {
            internal ProjectedPrice(int value)
                : base(MTAB_projected_price, value)
            {
            }
        }

        /// <summary>
        /// Id 260, past the table's range.
        /// </summary>
        internal class TradeFlags : IntField
        {
            internal TradeFlags(int value)
                : base(MTAB_trade_flags, value)
            {
            }
        }

        /// <summary>
        /// Id 261, past the table's range, held as a SplitInfo reference.
        /// </summary>
        internal class SplitInfoValue : SplitInfoField
        {
            internal SplitInfoValue(SplitInfo value)
                : base(MTAB_splitinfo, value)
            {
            }
        }

        /// <summary>
        /// Id 262. It takes a byte, which is widened to an int in 0 to 255 on the way to IntField.
        /// </summary>
        internal class SubExchange : IntField
        {
            internal SubExchange(byte value)
                : base(MTAB_sub_exchange, value)
            {
            }
        }

        /// <summary>
        /// Id 227, 6 bytes wide in the table, held as a long.
        /// </summary>
        internal class BidSizeHi : LongField
        {
            internal BidSizeHi(long value)
                : base(MTAB_BidSizeHi, value)
            {
            }
        }

        /// <summary>
        /// Id 228, 6 bytes wide in the table, held as a long.
        /// </summary>
        internal class AskSizeHi : LongField
        {
            internal AskSizeHi(long value)
                : base(MTAB_AskSizeHi, value)
            {
            }
        }

        /// <summary>
        /// Id 231, 4 bytes wide in the table.
        /// </summary>
        internal class SellVol : LongField
        {
            internal SellVol(long value)
                : base(MTAB_sell_vol, value)
            {
            }
        }

        /// <summary>
        /// Id 232, 2 bytes wide in the table, held as a long.
        /// </summary>
        internal class SellVolHi : LongField
        {
            internal SellVolHi(long value)
                : base(MTAB_sell_volhi, value)
            {
            }
        }

        /// <summary>
        /// Id 233; the value ids 233 to 236 are 4 bytes each in the table.
        /// </summary>
        internal class BuyValue : LongField
        {
            internal BuyValue(long value)
                : base(MTAB_buy_value, value)
            {
            }
        }

        internal class BuyValueHi : LongField
        {
            internal BuyValueHi(long value)
                : base(MTAB_buy_value_hi, value)
            {
            }
        }

        internal class SellValue : LongField
        {
            internal SellValue(long value)
                : base(MTAB_sell_value, value)
            {
            }
        }

        internal class SellValueHi : LongField
        {
            internal SellValueHi(long value)
                : base(MTAB_sell_value_hi, value)
            {
            }
        }

        /// <summary>
        /// Id 237, 1 byte wide in the table, yet held as an int.
        /// </summary>
        internal class AvgPriceExt : IntField
        {
            internal AvgPriceExt(int value)
                : base(MTAB_avgPriceExt, value)
            {
            }
        }

        /// <summary>
        /// Id 263, past the table's range, held as a long.
        /// </summary>
        internal class Imbalance : LongField
        {
            internal Imbalance(long value)
                : base(MTAB_imbalance, value)
            {
            }
        }

        /// <summary>
        /// Id 264, past the table's range, held as a long.
        /// </summary>
        internal class MoneyInOut : LongField
        {
            internal MoneyInOut(long value)
                : base(MTAB_money_in_out, value)
            {
            }
        }

        /// <summary>
        /// Id 265. Levels 7 to 9 each carry one BidAsk per side, under ids 265 to 270, all past the
        /// table's range.
        /// </summary>
        internal class Bid_7 : BidAskField
        {
            internal Bid_7(BidAsk value)
                : base(MTAB_bid_7, value)
            {
            }
        }

        /// <summary>
        /// Id 266, held as a single BidAsk.
        /// </summary>
        internal class Ask_7 : BidAskField
        {
            internal Ask_7(BidAsk value)
                : base(MTAB_ask_7, value)
            {
            }
        }

        /// <summary>
        /// Id 267, held as a single BidAsk.
        /// </summary>
        internal class Bid_8 : BidAskField
        {
            internal Bid_8(BidAsk value)
                : base(MTAB_bid_8, value)
            {
            }
        }

        /// <summary>
        /// Id 268, held as a single BidAsk.
        /// </summary>
        internal class Ask_8 : BidAskField
        {
            internal Ask_8(BidAsk value)
                : base(MTAB_ask_8, value)
            {
            }
        }

        /// <summary>
        /// Id 269, held as a single BidAsk.
        /// </summary>
        internal class Bid_9 : BidAskField
        {
            internal Bid_9(BidAsk value)
                : base(MTAB_bid_9, value)
            {
            }
        }

        /// <summary>
        /// Id 270, the highest id defined here.
        /// </summary>
        internal class Ask_9 : BidAskField
        {
            internal Ask_9(BidAsk value)
                : base(MTAB_ask_9, value)
            {
            }
        }
    }
}
