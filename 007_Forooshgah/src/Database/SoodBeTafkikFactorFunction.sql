-- Profit per confirmed sale invoice between two Persian dates ('yyyy/MM/dd', inclusive), as
-- ViewModel/Report/SoodFactorReportViewModel.cs reads it through ForooshgahContext.FindBySql.
-- SQL Server only: run it once on the program's database after the schema has been created.
CREATE FUNCTION [dbo].[SoodBeTafkikFactorFunction] (@AzTarikh NVARCHAR(10), @TaTarikh NVARCHAR(10))
RETURNS TABLE
AS
RETURN
    SELECT s.ID AS SanadID, s.ShomarehSanad, s.TarikhShamsi, s.SarJam,
           ISNULL(SUM(r.BahayeTamamShodeh), 0) AS BahayeTamamShodeh,
           s.SarJam - ISNULL(SUM(r.BahayeTamamShodeh), 0) AS Sood
    FROM Sanad s
    LEFT JOIN RadifSanad r ON r.SanadID = s.ID
    WHERE s.Discriminator = 'FactorForoosh' AND s.State = 3
      AND s.TarikhShamsi >= @AzTarikh AND s.TarikhShamsi <= @TaTarikh
    GROUP BY s.ID, s.ShomarehSanad, s.TarikhShamsi, s.SarJam
GO
