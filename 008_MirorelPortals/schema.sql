-- MariaDB/MySQL schema of the tables Mirorel.Portals (008) maintains.
-- Keys follow each model's ModelAttribute; columns follow the model's properties.

CREATE TABLE IF NOT EXISTS `svcard` (
  `cid` VARCHAR(64) NOT NULL,
  `zone` VARCHAR(255) NULL,
  `devid` VARCHAR(64) NULL,
  `orgid` VARCHAR(64) NULL,
  `svcset` VARCHAR(255) NULL,
  `reg_time` DATETIME NULL,
  `act_time` DATETIME NULL,
  `deadline` DATETIME NULL,
  `svcdays` INT NULL,
  PRIMARY KEY (`cid`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `device` (
  `sno` VARCHAR(64) NOT NULL,
  `dev_name` VARCHAR(255) NULL,
  `dev_type` VARCHAR(64) NULL,
  `product_time` DATETIME NULL,
  `active_code` VARCHAR(64) NULL,
  `active_time` DATETIME NULL,
  `acc_name` VARCHAR(64) NULL,
  `org_id` VARCHAR(64) NULL,
  `svc_set` TINYINT(1) NULL,
  `pid` VARCHAR(64) NULL,
  `chas` VARCHAR(64) NULL,
  `osv` VARCHAR(64) NULL,
  `appv` VARCHAR(64) NULL,
  `pctool` TINYINT(1) NULL,
  `dev_id` VARCHAR(64) NULL,
  `profile` VARCHAR(255) NULL,
  `hwid` VARCHAR(255) NULL,
  PRIMARY KEY (`sno`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ota_profile` (
  `sno` VARCHAR(64) NOT NULL,
  `tgt_ver` VARCHAR(64) NULL,
  `cause` VARCHAR(255) NULL,
  PRIMARY KEY (`sno`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `trade` (
  `tid` VARCHAR(64) NOT NULL,
  `dev_id` VARCHAR(64) NULL,
  `uid` VARCHAR(64) NULL,
  `tdate` DATETIME NULL,
  `tstate` VARCHAR(32) NULL,
  `src` VARCHAR(255) NULL,
  `paytype` VARCHAR(32) NULL,
  `payid` VARCHAR(64) NULL,
  `good_id` VARCHAR(64) NULL,
  `amount` DECIMAL(18,4) NULL,
  `g_num` DECIMAL(18,4) NULL,
  PRIMARY KEY (`tid`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `user` (
  `acc_name` VARCHAR(64) NOT NULL,
  `nick_name` VARCHAR(255) NULL,
  `passwd` VARCHAR(255) NULL,
  `remarks` TEXT NULL,
  `last_login` DATETIME NULL,
  `cre_time` DATETIME NULL,
  `online` TINYINT(1) NULL,
  `islocked` TINYINT(1) NULL,
  `last_lock` DATETIME NULL,
  `email` VARCHAR(255) NULL,
  `phone` VARCHAR(64) NULL,
  `activated` TINYINT(1) NULL,
  `sno` VARCHAR(64) NULL,
  `dev_id` VARCHAR(64) NULL,
  `thumb` VARCHAR(255) NULL,
  `attenum` INT NULL,
  `email_valid` TINYINT(1) NULL,
  `phone_valid` TINYINT(1) NULL,
  `last_ip` VARCHAR(64) NULL,
  `cname` VARCHAR(255) NULL,
  PRIMARY KEY (`acc_name`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mate` (
  `mate_no` VARCHAR(64) NOT NULL,
  `mt_id` VARCHAR(64) NULL,
  `repo_id` VARCHAR(64) NULL,
  `shelf_id` VARCHAR(64) NULL,
  `state` VARCHAR(32) NULL,
  `prod_sched` VARCHAR(64) NULL,
  `prod_batch` VARCHAR(64) NULL,
  `purc_sched` VARCHAR(64) NULL,
  `purc_batch` VARCHAR(64) NULL,
  `tp_no` VARCHAR(64) NULL,
  PRIMARY KEY (`mate_no`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mate_cate` (
  `mc_id` VARCHAR(64) NOT NULL,
  `mc_name` VARCHAR(255) NULL,
  `lvl` VARCHAR(32) NULL,
  PRIMARY KEY (`mc_id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mate_map` (
  `p_mate` VARCHAR(64) NOT NULL,
  `c_mate` VARCHAR(64) NOT NULL,
  PRIMARY KEY (`p_mate`, `c_mate`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mate_type` (
  `mt_id` VARCHAR(64) NOT NULL,
  `mt_name` VARCHAR(255) NULL,
  `mt_cate` VARCHAR(64) NULL,
  `build_date` DATETIME NULL,
  `size` VARCHAR(64) NULL,
  `weight` VARCHAR(64) NULL,
  `consumption` VARCHAR(64) NULL,
  `manufact` VARCHAR(255) NULL,
  `spec` VARCHAR(255) NULL,
  `unit` VARCHAR(32) NULL,
  `meas_unit` VARCHAR(32) NULL,
  `fix_man` INT NULL,
  `fix_start_date` DATETIME NULL,
  `solution` TEXT NULL,
  `fix_end_date` DATETIME NULL,
  `remarks` TEXT NULL,
  `ext_params` TEXT NULL,
  PRIMARY KEY (`mt_id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mt_map` (
  `p_mt` VARCHAR(64) NOT NULL,
  `c_mt` VARCHAR(64) NOT NULL,
  `u_num` INT NULL,
  `meas_num` INT NULL,
  PRIMARY KEY (`p_mt`, `c_mt`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `category_label` (
  `Id` VARCHAR(64) NOT NULL,
  `Type` INT NOT NULL,
  `Lang` VARCHAR(32) NULL,
  `Name` VARCHAR(255) NULL,
  `Sort` INT NOT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `category_label_item` (
  `Id` VARCHAR(64) NOT NULL,
  `CategoryLabelId` VARCHAR(64) NULL,
  `ItemCode` VARCHAR(64) NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
