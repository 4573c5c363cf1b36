/*
 * Contract for account work. Login and account creation report success as a bool. The other
 * methods fetch the current account or a profile by user id, request a password reset, upload a
 * profile picture, rename the user, change the password, and list owned POIs as bindables.
 */
using LayersAppV3.Core.Bindables;
using LayersDTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public interface IAccountLogic
    {
        Task<bool> Login(string email, string password);
        Task<bool> CreateAccount(string email, string password, string name, DateTime date);
        Task<MobileAccount> GetAccount();
        Task<ProfileDataDto> GetAccountByUserId(string userId);
        Task<ResponseMessage<string>> ForgotPassword(ForgotPasswordModel forgotPasswordModel);
        Task UploadProfilePicture(PostedContent content);
        Task UpdateUserName(string name);
        Task ChangePassword(string oldPassword, string passwordConfirm);
        Task<List<OwnedPoiBindable>> GetOwnedPois();
    }
}
